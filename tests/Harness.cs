// Test helper: a fresh start of the game as the host plays it (engine reset, an empty save, the game's
// statics as at load, the host's scenes, the title loaded), driven by the host's own command lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Harness
{
	static readonly Dictionary<FieldInfo, object> s_statics = new Dictionary<FieldInfo, object>();
	public readonly StringWriter Output = new StringWriter();
	readonly Commands m_host = new Commands();

	[ModuleInitializer]
	internal static void Snapshot()
	{
		foreach (Type t in typeof(define).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !t.IsGenericTypeDefinition)
					s_statics[f] = f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null);
	}

	/// <summary>Restores the game's static fields as they were when it was loaded: a new player.</summary>
	public static void Restore()
	{
		foreach (var pair in s_statics)
		{
			object now = pair.Key.GetValue(null);
			if (pair.Value is Array a && now is Array current && current.Length == a.Length) Array.Copy(a, current, a.Length);
			else if (!pair.Key.IsInitOnly) pair.Key.SetValue(null, pair.Value);
			if (pair.Value is IList list && !(pair.Value is Array)) list.Clear();
		}
	}

	public Harness()
	{
		Engine.Reset();
		Engine.Out = Output;
		Restore();
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-test-prefs.txt");
		File.Delete(PlayerPrefs.FilePath);
		Scenes.Register();
		Application.LoadLevel(2);
		Engine.Step();
		UnityEngine.Random.seed = 7;
	}

	/// <summary>Runs host command lines, as piped into the host.</summary>
	public void Run(params string[] lines)
	{
		foreach (string line in lines) m_host.Execute(line);
	}

	public static T Scene<T>() where T : class { return GameObject.FindWithTag("GameState")?.GetComponent<T>(); }

	public string Log { get { return Output.ToString(); } }
}
