// Stand-in for the Unity player's runtime: the object registry, the frame loop (FixedUpdate with
// 2D physics, Update, coroutines, OnGUI, end of frame), message dispatch, Instantiate, Destroy
// and scene loading. Host is the one static class through which the host program drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static List<string> sceneNames = new List<string>();
		internal static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static string pendingLoad;
		internal static bool quit, building, templating;
		internal static int stamp;
		internal static float fixedAccumulator;
		internal static GameObject mouseOver;
		internal static string ResourcesRoot = FindResources();
		internal static List<string> log = new List<string>();
		internal static Action<string> onLog;

		static string FindResources()
		{
			for (var dir = new System.IO.DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				if (System.IO.Directory.Exists(System.IO.Path.Combine(dir.FullName, "Resources"))) return System.IO.Path.Combine(dir.FullName, "Resources");
			return "Resources";
		}

		internal static void Log(string line) { log.Add(line); onLog?.Invoke(line); }

		internal static void Register(GameObject g)
		{
			if (templating) g.template = true;
			else objects.Add(g);
		}
		internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed).ToList();
		internal static GameObject Root(GameObject g) { var t = g.transform; while (t.parent != null) t = t.parent; return t.gameObject; }
		internal static IEnumerable<GameObject> Subtree(GameObject g)
		{
			yield return g;
			foreach (var c in g.transform.children.ToList())
				foreach (var d in Subtree(c.gameObject)) yield return d;
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			if (!methods.TryGetValue((type, name, args), out var m))
			{
				for (var t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && (x.GetParameters().Length == args || x.GetParameters().Length == 0));
				methods[(type, name, args)] = m;
			}
			return m;
		}

		internal static void Send(MonoBehaviour b, string message, params object[] args)
		{
			var m = FindMethod(b.GetType(), message, args.Length);
			if (m == null) return;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
		}
		internal static void LogException(Exception e)
		{
			var frame = new System.Diagnostics.StackTrace(e).GetFrames().FirstOrDefault()?.GetMethod();
			Log($"Exception: {e.GetType().Name}: {e.Message}" + (frame == null ? "" : $" (at {frame.DeclaringType?.Name}.{frame.Name})"));
		}

		static List<MonoBehaviour> Behaviours() => Live().Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();

		static void Broadcast(string message)
		{
			foreach (var b in Behaviours())
				if (b.enabled && b.started && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, message);
		}

		internal static void AwakeComponent(Component c)
		{
			if (building || c.go.template || !(c is MonoBehaviour b) || b.awoken) return;
			b.awoken = true;
			startsPending = true;
			Send(b, "Awake");
		}
		internal static void AwakeObject(GameObject g)
		{
			startsPending = true;
			foreach (var c in g.components.ToList()) AwakeComponent(c);
		}

		// Start runs before a script's first FixedUpdate or Update, once it is awake and enabled.
		static bool startsPending;
		static void CallStarts()
		{
			while (startsPending)
			{
				var pending = Behaviours().Where(b => b.awoken && !b.started).ToList();
				startsPending = false;
				foreach (var b in pending.Where(b => b.enabled || FindMethod(b.GetType(), "Start", 0) == null)) { b.started = true; Send(b, "Start"); }
				if (pending.Any(b => !b.started)) { startsPending = true; break; }
			}
		}

		// ---- coroutines ----
		// Runs a coroutine to its next yield; false once it has finished.
		internal static bool Step(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) return false;
			}
			catch (Exception e) { LogException(e); return false; }
			co.current = co.routine.Current;
			co.stamp = stamp;
			if (co.current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
			return true;
		}
		static void RunCoroutines(bool endOfFrame)
		{
			stamp++;
			foreach (var co in coroutines.ToList())
			{
				if (!coroutines.Contains(co) || co.stamp >= stamp) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
				bool ready = endOfFrame ? co.current is WaitForEndOfFrame
					: !(co.current is WaitForEndOfFrame) && (!(co.current is WaitForSeconds) || Time.time >= co.resumeAt);
				if (ready && !Step(co)) coroutines.Remove(co);
			}
		}

		// ---- the frame ----
		internal static void Frame()
		{
			float dt = 1f / 60f;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			stamp++;
			fixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				float frameDelta = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallStarts();
				Broadcast("FixedUpdate");
				Physics2D.Step();
				Time.deltaTime = frameDelta;
			}
			CallStarts();
			if (mouseOver) foreach (var b in mouseOver.GetComponents<MonoBehaviour>()) Send(b, "OnMouseOver");
			Broadcast("Update");
			RunCoroutines(false);
			GUI.shown.Clear();
			Broadcast("OnGUI");
			RunCoroutines(true);
			Input.down.Clear();
			Input.held.ExceptWith(Input.pressedOnce);
			Input.pressedOnce.Clear();
			Input.mouseDown = false;
			mouseOver = null;
			ProcessDestroys();
			if (pendingLoad != null) LoadScene(pendingLoad);
		}

		static void ProcessDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				var batch = pendingDestroy.ToList();
				pendingDestroy.Clear();
				foreach (var o in batch)
				{
					if (o.destroyed) continue;
					if (o is GameObject g) DestroyNow(g);
					else if (o is Component c)
					{
						if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
						c.destroyed = true;
						c.go.components.Remove(c);
						coroutines.RemoveAll(co => co.owner == c);
					}
				}
			}
		}
		static void DestroyNow(GameObject g)
		{
			var all = Subtree(g).ToList();
			foreach (var o in all)
				foreach (var b in o.components.OfType<MonoBehaviour>().ToList())
					if (b.awoken && !b.destroyed) Send(b, "OnDestroy");
			g.transform.parent?.children.Remove(g.transform);
			foreach (var o in all)
			{
				o.destroyed = true;
				foreach (var c in o.components) c.destroyed = true;
			}
			coroutines.RemoveAll(co => co.owner.destroyed);
			objects.RemoveAll(o => o.destroyed);
		}

		internal static void LoadScene(string name)
		{
			pendingLoad = null;
			if (!sceneBuilders.ContainsKey(name)) { Log("Error: scene '" + name + "' is not in the build"); return; }
			foreach (var g in Live().Where(g => g.transform.parent == null && !g.persistent)) DestroyNow(g);
			Application.loadedLevelName = name;
			Log("Scene: loaded " + name);
			int first = objects.Count;
			building = true;
			try { sceneBuilders[name](); }
			finally { building = false; }
			foreach (var g in objects.Skip(first).ToList()) if (g.activeInHierarchy) AwakeObject(g);
			foreach (var b in Behaviours()) if (b.awoken) Send(b, "OnLevelWasLoaded", sceneNames.IndexOf(name));
		}

		// ---- Instantiate: a deep copy of the hierarchy, references inside it pointing at the copies ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			bool wasBuilding = building, wasTemplating = templating;
			building = true; templating = false;
			GameObject copy;
			try { copy = CopyTree(source, null, map); }
			finally { building = wasBuilding; templating = wasTemplating; }
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.Where(p => p.Key is Component).ToList())
				CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
			if (!building) foreach (var g in Subtree(copy).ToList()) if (g.activeInHierarchy) AwakeObject(g);
			return map[original];
		}
		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			map[source] = g;
			foreach (var c in source.components)
			{
				var copy = c is Transform && !(c is RectTransform) ? g.transform : g.AddComponent(c.GetType());
				map[c] = copy;
			}
			g.transform.SetParent(parent, false);
			foreach (var child in source.transform.children) CopyTree(child.gameObject, g.transform, map);
			return g;
		}
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
			for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.Attributes.HasFlag(FieldAttributes.NotSerialized) || f.IsInitOnly) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, MapValue(f.GetValue(from), map));
				}
		}
		static object MapValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(MapValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var item in list) copy.Add(MapValue(item, map));
				return copy;
			}
			return v;
		}
	}

	// The host's side: it registers scenes and prefabs, loads scenes, runs frames, sets input and
	// reads the log, as the Unity player and its devices would.
	public static class Host
	{
		public static IReadOnlyList<string> Log => Engine.log;
		public static Action<string> OnLog { get => Engine.onLog; set => Engine.onLog = value; }
		public static bool QuitRequested => Engine.quit;
		public static IReadOnlyList<string> Scenes => Engine.sceneNames;
		public static IReadOnlyList<string> ScreenShows => GUI.shown;

		public static void Scene(string name, Action build) { if (!Engine.sceneNames.Contains(name)) Engine.sceneNames.Add(name); Engine.sceneBuilders[name] = build; }
		public static void Prefab(string path, Func<GameObject> build)
		{
			Engine.templating = true;
			try { Resources.prefabs[path] = build(); }
			finally { Engine.templating = false; }
		}
		public static void Load(string name) => Engine.LoadScene(name);
		public static void Frames(int n) { for (int i = 0; i < n && !Engine.quit; i++) Engine.Frame(); }
		public static void Seed(int seed) => Random.rng = new System.Random(seed);

		public static void Press(KeyCode key) { Input.held.Add(key); Input.down.Add(key); Input.pressedOnce.Add(key); }
		public static void Hold(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
		public static void Release(KeyCode key) => Input.held.Remove(key);
		public static void Axis(string name, float value) => Input.axes[name] = value;
		public static void Pad(int index, bool connected) => XInputDotNetPure.GamePad.pads[index].IsConnected = connected;
		public static void PadButton(int index, string button, bool pressed) => XInputDotNetPure.GamePad.SetButton(index, button, pressed);
		public static void PadStick(int index, float x, float y) => XInputDotNetPure.GamePad.pads[index].stick = new Vector2(x, y);

		// A Button clicks; any other object gets the mouse over it with the left button going down.
		// The pointer reaches only what is active in the hierarchy.
		public static void Click(GameObject target)
		{
			if (!target.activeInHierarchy) return;
			var button = target.GetComponent<UI.Button>();
			if (button != null) { if (button.interactable) button.onClick.Invoke(); return; }
			Engine.mouseOver = target;
			Input.mouseDown = true;
		}
		public static void Hover(GameObject target, bool enter)
		{
			foreach (var c in target.GetComponents<Component>())
				try
				{
					if (enter && c is EventSystems.IPointerEnterHandler e) e.OnPointerEnter(new EventSystems.PointerEventData());
					if (!enter && c is EventSystems.IPointerExitHandler x) x.OnPointerExit(new EventSystems.PointerEventData());
				}
				catch (Exception ex) { Engine.LogException(ex); }
		}

		// Every object of the running game, inactive ones included, in the order they were made.
		public static IEnumerable<GameObject> Objects => Engine.Live();

		// A fresh player: no objects, input, time, sound or pads, and the game's static fields as
		// a newly started program has them.
		static List<(FieldInfo, object)> initialStatics;
		public static void Reset(Assembly game)
		{
			foreach (var g in Engine.Live().Where(g => g.transform.parent == null)) g.destroyed = true;
			Engine.objects.Clear(); Engine.coroutines.Clear(); Engine.pendingDestroy.Clear(); Engine.log.Clear();
			Engine.pendingLoad = null; Engine.quit = false; Engine.fixedAccumulator = 0;
			Time.time = Time.realtimeSinceStartup = Time.deltaTime = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
			Input.held.Clear(); Input.down.Clear(); Input.axes.Clear();
			Screen.width = 1920; Screen.height = 1080;
			Physics2D.contacts.Clear();
			UI.Button.selected = null;
			FMODUnity.RuntimeManager.instances.Clear();
			XInputDotNetPure.GamePad.Clear();
			Seed(0);
			if (initialStatics == null)
				initialStatics = game.GetTypes().Where(t => !t.IsGenericTypeDefinition)
					.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
			foreach (var (field, value) in initialStatics)
				field.SetValue(null, value is Array a ? a.Clone() : value is IList l && value.GetType().IsGenericType ? Activator.CreateInstance(value.GetType(), l) : value);
		}
	}
}
