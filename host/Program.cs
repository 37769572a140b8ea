// The console host: plays the engine player's part. It registers the scenes, starts at the title (scene 2),
// runs 30 frames a second of game time as the commands ask, and reads the commands from standard input.
// Usage: dotnet run --project host [-- --prefs FILE]   (saved progress: playerprefs.txt by default)
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int at = Array.IndexOf(args, "--prefs");
		if (at >= 0 && at + 1 < args.Length) PlayerPrefs.FilePath = args[at + 1];
		Scenes.Register();
		Application.LoadLevel(2);
		Engine.Step();
		var commands = new Commands();
		string line;
		while (!Engine.Quitting && (line = Console.ReadLine()) != null)
			if (!commands.Execute(line)) break;
		return 0;
	}
}
