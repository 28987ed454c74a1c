using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player does, with its own temporary data folders, and steps frames.</summary>
public static class Harness
{
	/// <summary>
	/// A fresh game at the loading screen, as a new player process: the game's singletons (a class's static field of its own
	/// type) are forgotten first. Returns the folder that holds its dataPath and persistentDataPath.
	/// </summary>
	public static string Start()
	{
		foreach (Type t in typeof(PersistentController).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (t.IsClass && f.FieldType == t && !f.IsInitOnly) f.SetValue(null, null);
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Player.Start(Path.Combine(dir, "Data"), Path.Combine(dir, "Persistent"));
		return dir;
	}

	public static void Frames(int count) { EngineHost.Step(count); }

	/// <summary>Steps frames until done() holds (checked before each frame); fails after maxFrames.</summary>
	public static void StepUntil(Func<bool> done, string what, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (done()) return;
			EngineHost.Step(1);
		}
		Assert.True(done(), what + " within " + maxFrames + " frames; errors: " + string.Join("\n", EngineHost.Errors));
	}

	/// <summary>The active script of type T in the scenes (an open window, a shown panel); null when there is none.</summary>
	public static T Active<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>
	/// (a) A fresh game at its open start menu: Loading, then Main, the globals started, the data loaded and the menu music
	/// playing. Returns the test's folder (see Start).
	/// </summary>
	public static string ToStartMenu()
	{
		string dir = Start();
		StepUntil(() => Active<ContainerStartMenu>() != null && Active<MusicController>() != null
			&& Active<MusicController>().musicSource.isPlaying, "the start menu open");
		return dir;
	}
}
