using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player does, with its own temporary data folders, and steps frames.</summary>
public static class Harness
{
	/// <summary>A fresh game at the loading screen; returns the folder that holds its dataPath and persistentDataPath.</summary>
	public static string Start()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Player.Start(Path.Combine(dir, "Data"), Path.Combine(dir, "Persistent"));
		return dir;
	}

	public static void Frames(int count) { EngineHost.Step(count); }
}
