// Starts the game as the example does, on a fresh engine, and drives it with the example's
// commands.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static void Start(string scene)
	{
		Scenes.Register();
		Host.Reset(typeof(Menu).Assembly);
		Host.Load(scene);
	}

	public static string Run(params string[] lines) => string.Join("\n", lines.Select(Commands.Run).Where(o => o != null));
	public static bool Logged(string text) => Host.Log.Any(l => l.Contains(text));
	public static GameObject Obj(string name) => Commands.Find(name);
	public static T Get<T>(string name) => Obj(name).GetComponent<T>();
}
