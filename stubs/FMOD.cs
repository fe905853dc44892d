// Stand-in for FMOD Studio and its Unity integration: events are created and played by path, an
// instance keeps its playback state and parameters until it is released and stopped, buses found
// by GUID stop or pause the instances; every sound started or stopped goes to the log. A default
// (never created) instance or bus does nothing, as an invalid handle does in FMOD.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FMODUnity
{
	[System.AttributeUsage(System.AttributeTargets.Field)] public sealed class EventRefAttribute : System.Attribute { }

	public static class RuntimeManager
	{
		internal static List<FMOD.Studio.EventInstance.Data> instances = new List<FMOD.Studio.EventInstance.Data>();
		public static FMOD.Studio.System StudioSystem => new FMOD.Studio.System();
		public static void PlayOneShot(string path) => Engine.Log("Sound: one-shot " + path);
		public static void PlayOneShot(string path, Vector3 position) => PlayOneShot(path);
		public static FMOD.Studio.EventInstance CreateInstance(string path)
		{
			var data = new FMOD.Studio.EventInstance.Data { path = path };
			instances.Add(data);
			return new FMOD.Studio.EventInstance { data = data };
		}
	}
}

namespace FMOD.Studio
{
	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
	public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

	public struct EventInstance
	{
		internal sealed class Data
		{
			internal string path;
			internal PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
			internal bool paused, released;
			internal Dictionary<string, float> parameters = new Dictionary<string, float>();
			internal void Stop()
			{
				if (state == PLAYBACK_STATE.STOPPED) return;
				state = PLAYBACK_STATE.STOPPED;
				Engine.Log("Sound: stop " + path);
				if (released) FMODUnity.RuntimeManager.instances.Remove(this);
			}
		}
		internal Data data;

		public void start()
		{
			if (data == null) return;
			data.state = PLAYBACK_STATE.PLAYING;
			Engine.Log("Sound: start " + data.path);
		}
		public void stop(STOP_MODE mode) => data?.Stop();
		public void release()
		{
			if (data == null) return;
			data.released = true;
			if (data.state == PLAYBACK_STATE.STOPPED) FMODUnity.RuntimeManager.instances.Remove(data);
		}
		public void setParameterValue(string name, float value)
		{
			if (data == null) return;
			data.parameters[name] = value;
			Engine.Log($"Sound: {data.path} parameter '{name}' = {value}");
		}
		public void getPlaybackState(out PLAYBACK_STATE state) => state = data?.state ?? PLAYBACK_STATE.STOPPED;
	}

	// Every bus holds every event instance.
	public struct Bus
	{
		internal global::System.Guid? id;
		public void stopAllEvents(STOP_MODE mode)
		{
			if (id == null) return;
			Engine.Log("Sound: bus " + id + " stops all events");
			foreach (var i in FMODUnity.RuntimeManager.instances.ToList()) i.Stop();
		}
		public void setPaused(bool paused)
		{
			if (id == null) return;
			Engine.Log("Sound: bus " + id + (paused ? " paused" : " resumed"));
			foreach (var i in FMODUnity.RuntimeManager.instances) i.paused = paused;
		}
	}

	public struct System
	{
		public void getBusByID(global::System.Guid id, out Bus bus) => bus = new Bus { id = id };
	}
}
