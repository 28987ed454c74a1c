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

	/// <summary>A click as NGUI's camera sends it (see UICamera.Click), then a frame: a player's next click comes a frame later at the soonest.</summary>
	public static void Click(Transform target)
	{
		UICamera.Click(target.gameObject);
		Frames(1);
	}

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

	/// <summary>
	/// (b) A new game in slot 1 on the world map: from the start menu, what its start button does behind its Steam check (the
	/// save slots open, the menu closes), the empty slot, character creation with this name, submit, the story, done.
	/// </summary>
	public static string ToWorldMap(string playerName = "Tester")
	{
		string dir = ToStartMenu();
		GuiGlobals.Instance.OpenLoadData();
		Active<ContainerStartMenu>().Close();
		Frames(1);
		Click(Active<ContainerGameData>().transform.Find("Panel_DataButtons/Grid").GetChild(1));
		Transform panel = Active<ContainerCreateCharacter>().transform.Find("Panel");
		panel.Find("Buttons/Name/Label").GetComponent<UILabel>().text = playerName;
		Click(panel.Find("Buttons/SubmitButton"));
		Click(panel.Find("StoryButtons/FakeDone"));
		Click(panel.Find("StoryButtons/DoneButton"));
		StepUntil(() => Active<ContainerCreateCharacter>() == null && GuiGlobals.Instance.IsOnWorldMap(), "the world map open");
		Frames(1);
		return dir;
	}

	/// <summary>
	/// (c) The first storefront, world00, bought and named from the world map of a new game (b), and opened: the Shop scene
	/// loaded and the shop built in setup mode. onMap runs on the world map first (e.g. a test's unlocks that the shop reads
	/// when it is built).
	/// </summary>
	public static string ToFirstShop(string shopName = "Tester's Tools", Action onMap = null)
	{
		string dir = ToWorldMap();
		if (onMap != null) onMap();
		Transform map = Active<ContainerMapScroll>().transform;
		Click(map.Find("Panel_Mapscroll/WorldMap/world00"));
		Click(map.Find("Panel_TownMap/Purchase"));
		Transform input = Active<ContainerInputMessage>().transform;
		input.Find("Name/Label").GetComponent<UILabel>().text = shopName;
		Click(input.Find("BackButton"));
		StepUntil(() => Active<WorldController>() != null && GuiGlobals.Instance.IsWorldStarted() && GuiGlobals.Instance.IsSetupMode()
			&& !GuiGlobals.Instance.IsOnWorldMap(), "the first shop open in setup mode");
		Frames(1);
		return dir;
	}

	/// <summary>
	/// (d) A selling day in the open shop, ended early: the finish button's question answered (its handler, which needs no
	/// item on display), then the map button's question; the day's report opens (none on a review day).
	/// </summary>
	public static void SellAndEndDay()
	{
		PanelBottomMenu bottom = Active<PanelBottomMenu>();
		typeof(PanelBottomMenu).GetMethod("_FinishFurnishStage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bottom, null);
		Frames(1);
		Click(bottom.transform.Find("WorldMapButton"));
		Click(Active<ContainerSimpleOptionMessage>().transform.Find("OkButton"));
	}
}
