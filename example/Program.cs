// The host's part: it plays the Unity player's role. It builds the scenes and prefabs in code,
// loads build index 0 and runs the commands read from standard input, printing the log.
using System;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Scenes.Register();
		Host.OnLog = Console.WriteLine;
		Host.Load(Host.Scenes[0]);
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string output = Commands.Run(line);
			if (output != null) Console.WriteLine(output);
		}
	}
}
