// Stand-in for the Unity engine's object model: Object, GameObject, components, transforms,
// MonoBehaviour with coroutines, and the static Time, Input, Screen, Debug, Application,
// Resources and LayerMask front ends, with only the members the game's scripts call. Not Unity's
// code; the frame loop that drives it is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// The type argument is discarded, so AddComponent never adds the required components as Unity
	/// does.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

	public class Object
	{
		[NonSerialized] internal bool destroyed;
		string objectName = "";
		public virtual string name { get => objectName; set => objectName = value; }

		// A destroyed object equals null, as in Unity.
		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && Dead(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
		public static void Destroy(Object obj) { if (obj) Engine.pendingDestroy.Add(obj); }
		/// <summary>
		/// Marks the root of the object's hierarchy as persistent, where Unity keeps only root
		/// objects and warns when given a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { Engine.Root((obj as Component)?.gameObject ?? (GameObject)obj).persistent = true; }
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) =>
			Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool active = true, persistent, template;
		public Transform transform { get; internal set; }
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.Register(this);
		}

		internal void Attach(Component c) { c.go = this; components.Add(c); }

		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			var subtree = Engine.Subtree(this).ToList();
			var before = subtree.Select(g => g.activeInHierarchy).ToList();
			active = value;
			for (int i = 0; i < subtree.Count; i++)
			{
				if (before[i] && !subtree[i].activeInHierarchy)
					Engine.coroutines.RemoveAll(co => co.owner.gameObject == subtree[i]);
				else if (!before[i] && subtree[i].activeInHierarchy)
					Engine.AwakeObject(subtree[i]);
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			if (c is RectTransform rt) { rt.CopyFrom(transform); components.Remove(transform); transform = rt; }
			Attach(c);
			if (activeInHierarchy) Engine.AwakeComponent(c);
			return c;
		}

		IEnumerable<Component> Alive => components.Where(c => !c.destroyed);
		public T GetComponent<T>() => Alive.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => Alive.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() =>
			Engine.Subtree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default;
				if (c != null) return c;
			}
			return default;
		}

		public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) => Engine.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;

		internal void CopyFrom(Transform t)
		{
			localPos = t.localPos; localRot = t.localRot; localScl = t.localScl;
			parentT = t.parentT; children = t.children;
			if (parentT != null) parentT.children[parentT.children.IndexOf(t)] = this;
			foreach (var c in children) c.parentT = this;
		}

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (p == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				localScale = p == null ? scale : Div(scale, p.lossyScale);
			}
		}

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = Quaternion.Normalized(value); }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 position
		{
			get => parentT == null ? localPos : parentT.TransformPoint(localPos);
			set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? localRot : parentT.rotation * localRot;
			set => localRot = Quaternion.Normalized(parentT == null ? value : parentT.rotation.Inverse() * value);
		}
		public Vector3 lossyScale => parentT == null ? localScl : Vector3.Mul(parentT.lossyScale, localScl);
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Mul(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p) => Div(rotation.Inverse() * (p - position), lossyScale);
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		public void Translate(Vector3 v) => position += rotation * v;
		public void Rotate(Vector3 euler) => localRotation = localRot * Quaternion.Euler(euler);

		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];
		// Direct children, or a path such as "Alerts/BAlert"; inactive children are found too.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.gameObject.name == part)) == null) return null;
			return t;
		}
		public Transform FindChild(string path) => Find(path);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class AsyncOperation : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object current;
		internal float resumeAt;
		internal int stamp;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Engine.Log("Error: Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, routine = routine };
			if (Engine.Step(co)) Engine.coroutines.Add(co);
			return co;
		}
		public Coroutine StartCoroutine(string methodName) =>
			StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName, 0).Invoke(this, null));
		public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(co => co.routine == routine);
		public void StopAllCoroutines() => Engine.coroutines.RemoveAll(co => co.owner == this);
	}

	public static class Time
	{
		public static float deltaTime, time, realtimeSinceStartup;
		public static float fixedDeltaTime = 0.02f, timeScale = 1;
	}

	public enum KeyCode
	{
		None, Return, Escape, Space, Alpha8, B, L, P, S, Keypad0, KeypadPlus, KeypadEnter,
		RightShift, LeftShift, RightControl, LeftControl,
		Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick2Button0, Joystick2Button1, Joystick2Button2,
		Joystick3Button0, Joystick3Button1, Joystick3Button2, Joystick4Button0, Joystick4Button1, Joystick4Button2,
	}

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), pressedOnce = new HashSet<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static bool mouseDown;
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		/// <summary>
		/// Only button 0 is tracked; any other button always gives false, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		/// <summary>
		/// An axis that was never set gives 0, where Unity throws for an axis not set up in the
		/// input settings.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static void SetResolution(int w, int h, bool fullscreen)
		{
			width = w; height = h;
			Engine.Log($"Screen: resolution {w}x{h}{(fullscreen ? " fullscreen" : "")}");
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here, while in Unity it is false in release players.
		/// </summary>
		public static bool isDebugBuild => true;
		public static void Log(object message) => Engine.Log("Debug: " + message);
		public static void LogWarning(object message) => Engine.Log("Warning: " + message);
		/// <summary>
		/// Both overloads draw nothing, where Unity shows the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(int index) => Engine.pendingLoad = Engine.sceneNames[index];
		public static void LoadLevel(string name) => Engine.pendingLoad = name;
		/// <summary>
		/// The returned operation has no progress or completion members, and the load is only
		/// queued, as LoadLevel does.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(int index) { LoadLevel(index); return new AsyncOperation(); }
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }
		public static void Quit() { Engine.quit = true; Engine.Log("Application: quit"); }
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Wall", "SnitchWall", "Steal", "Player", "Item", "Base", "Deposit", "Door" };
		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
	}

	// Placeholder art: one empty file per asset under Resources/, its file name the asset's name.
	// Prefabs are registered by the host instead.
	public static class Resources
	{
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();

		/// <summary>
		/// Only prefabs registered by the host are found by this overload, while Unity's
		/// Load(string) returns any asset at the path.
		/// </summary>
		public static Object Load(string path) => prefabs.TryGetValue(path, out var p) ? p : null;
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		static Object Load(string path, Type type)
		{
			string dir = System.IO.Path.Combine(Engine.ResourcesRoot, System.IO.Path.GetDirectoryName(path) ?? "");
			string file = System.IO.Directory.Exists(dir) ? System.IO.Directory.GetFiles(dir)
				.FirstOrDefault(f => System.IO.Path.GetFileNameWithoutExtension(f) == System.IO.Path.GetFileName(path)) : null;
			return file == null ? null : Asset(file, type);
		}
		public static Object[] LoadAll(string path, Type type)
		{
			string dir = System.IO.Path.Combine(Engine.ResourcesRoot, path);
			// A missing directory makes Directory.GetFiles throw, where Unity's LoadAll returns an
			// empty array.
			return System.IO.Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f => Asset(f, type)).ToArray();
		}
		static Object Asset(string file, Type type)
		{
			if (!assets.TryGetValue((file, type), out var a))
			{
				assets[(file, type)] = a = (Object)Activator.CreateInstance(type, true);
				a.name = System.IO.Path.GetFileNameWithoutExtension(file);
			}
			return a;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// Named by a using directive only.
	public static class SceneManager { }
}
