// The example's commands (see the README): input, frames, clicks, calls as the editor would wire
// them, scene loads and a look at objects.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
	public static string Run(string line)
	{
		var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return null;
		try
		{
			switch (w[0])
			{
				case "frames": Host.Frames(int.Parse(w[1])); return null;
				case "key": Host.Press(Key(w[1])); Host.Frames(1); return null;
				case "hold": Host.Hold(Key(w[1])); return null;
				case "release": Host.Release(Key(w[1])); return null;
				case "axis": Host.Axis(w[1], Num(w[2])); return null;
				case "pad":
					int pad = int.Parse(w[1]);
					if (w[2] == "connect" || w[2] == "disconnect") Host.Pad(pad, w[2] == "connect");
					else if (w[2] == "stick") Host.PadStick(pad, Num(w[3]), Num(w[4]));
					else Host.PadButton(pad, w[2], w[3] == "pressed");
					return null;
				case "click": Host.Click(Find(w[1])); Host.Frames(1); return null;
				case "hover": Host.Hover(Find(w[1]), true); return null;
				case "unhover": Host.Hover(Find(w[1]), false); return null;
				case "call": return Call(Find(w[1]), w[2], w[3], w.Skip(4).ToArray());
				case "load": Application.LoadLevel(int.TryParse(w[1], out int i) ? Host.Scenes[i] : string.Join(" ", w.Skip(1))); Host.Frames(1); return null;
				case "seed": Host.Seed(int.Parse(w[1])); return null;
				case "show": return Show(Find(w[1]), w.Length > 2 ? w[2] : null);
				case "find":
					string text = string.Join(" ", w.Skip(1));
					return string.Join("\n", Host.Objects.Where(g => g.GetComponent<Text>() is Text t && t.text.Contains(text)).Select(g => g.name));
				default: return "unknown command: " + w[0];
			}
		}
		catch (Exception e) { return "error: " + e.Message; }
	}

	static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	static KeyCode Key(string s) => Enum.Parse<KeyCode>(s);

	// The first object of that name, active ones before inactive ones.
	public static GameObject Find(string name) =>
		Host.Objects.Where(g => g.name == name).OrderBy(g => !g.activeInHierarchy).FirstOrDefault()
		?? throw new ArgumentException("no object named " + name);

	static string Call(GameObject target, string component, string method, string[] args)
	{
		var c = target.GetComponents<Component>().First(x => x.GetType().Name == component);
		var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.First(x => x.Name == method && x.GetParameters().Length == args.Length);
		var values = m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
		var result = m.Invoke(c, values);
		if (result is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
		return null;
	}

	static object Parse(string s, Type t) =>
		t == typeof(GameObject) ? Find(s) : t.IsEnum ? Enum.Parse(t, s) : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);

	// The object's state and the fields of its components (or of one): text, sprite, colour, numbers.
	public static string Show(GameObject g, string component)
	{
		var lines = new System.Collections.Generic.List<string> { $"{g.name}: active {g.activeInHierarchy}, position {g.transform.position}, scale {g.transform.localScale}" };
		foreach (var c in g.GetComponents<Component>().Where(c => component == null || c.GetType().Name == component))
		{
			var fields = Fields(c).Where(f => f.value != null).Select(f => f.name + "=" + f.value);
			lines.Add($"  {c.GetType().Name}: " + string.Join(", ", fields));
		}
		return string.Join("\n", lines);
	}

	static readonly string[] Hidden = { "go", "awoken", "started", "destroyed", "parentT", "children", "seq" };

	static System.Collections.Generic.IEnumerable<(string name, string value)> Fields(object o)
	{
		for (var t = o.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.Name.Contains('<') && !Hidden.Contains(f.Name))
					yield return (f.Name, Format(f.GetValue(o)));
	}

	static string Format(object v) => v switch
	{
		null => null,
		UnityEngine.Object u => u ? u.name + (u is Material m && m.floats.Count > 0 ? " " + string.Join(" ", m.floats.Select(p => p.Key + "=" + p.Value.ToString("0.###", CultureInfo.InvariantCulture))) : "") : "null",
		string or bool or Enum or Vector2 or Vector3 or Color or Rect => v.ToString(),
		Quaternion q => q.eulerAngles.ToString(),
		float f => f.ToString("0.###", CultureInfo.InvariantCulture),
		int or double => Convert.ToString(v, CultureInfo.InvariantCulture),
		IDictionary d => "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ":" + Format(d[k]))) + "}",
		IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]",
		_ => null,
	};
}
