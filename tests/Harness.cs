using System;
using System.IO;
using System.Linq;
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
		WaitForStartMenu();
		return dir;
	}

	/// <summary>Steps frames until the start menu is open with its music playing (at the start, or after a restart).</summary>
	public static void WaitForStartMenu()
	{
		StepUntil(() => Active<ContainerStartMenu>() != null && Active<MusicController>() != null
			&& Active<MusicController>().musicSource.isPlaying, "the start menu open");
	}

	/// <summary>What the start menu's start button does behind its Steam check: the save slots open, the menu closes. Returns the slots.</summary>
	public static Transform OpenSlots()
	{
		GuiGlobals.Instance.OpenLoadData();
		Active<ContainerStartMenu>().Close();
		Frames(1);
		return Active<ContainerGameData>().transform.Find("Panel_DataButtons/Grid");
	}

	/// <summary>
	/// (b) A new game in slot 1 on the world map: from the start menu, its save slots (OpenSlots), the empty slot, character
	/// creation with the name Tester, submit, the story, done.
	/// </summary>
	public static string ToWorldMap()
	{
		string dir = ToStartMenu();
		Click(OpenSlots().GetChild(1));
		Transform panel = Active<ContainerCreateCharacter>().transform.Find("Panel");
		panel.Find("Buttons/Name/Label").GetComponent<UILabel>().text = "Tester";
		Click(panel.Find("Buttons/SubmitButton"));
		Click(panel.Find("StoryButtons/FakeDone"));
		Click(panel.Find("StoryButtons/DoneButton"));
		StepUntil(() => Active<ContainerCreateCharacter>() == null && GuiGlobals.Instance.IsOnWorldMap(), "the world map open");
		Frames(1);
		return dir;
	}

	/// <summary>
	/// (c) The first storefront, world00, bought and named (Tester's Tools) from the world map of a new game (b), and opened: the Shop scene
	/// loaded and the shop built in setup mode. onMap runs on the world map first (e.g. a test's unlocks that the shop reads
	/// when it is built).
	/// </summary>
	public static string ToFirstShop(Action onMap = null)
	{
		string dir = ToWorldMap();
		if (onMap != null) onMap();
		Transform map = Active<ContainerMapScroll>().transform;
		Click(map.Find("Panel_Mapscroll/WorldMap/world00"));
		Click(map.Find("Panel_TownMap/Purchase"));
		Transform input = Active<ContainerInputMessage>().transform;
		input.Find("Name/Label").GetComponent<UILabel>().text = "Tester's Tools";
		Click(input.Find("BackButton"));
		StepUntil(() => Active<WorldController>() != null && GuiGlobals.Instance.IsWorldStarted() && GuiGlobals.Instance.IsSetupMode()
			&& !GuiGlobals.Instance.IsOnWorldMap(), "the first shop open in setup mode");
		Frames(1);
		return dir;
	}

	/// <summary>The finish button's handler (its question answered; it needs no item on display, as the button does): the selling day starts.</summary>
	public static void StartSelling()
	{
		typeof(PanelBottomMenu).GetMethod("_FinishFurnishStage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(BottomMenu.GetComponent<PanelBottomMenu>(), null);
		Frames(1);
	}

	/// <summary>The bottom menu's finish button and OK to its question: the selling day starts.</summary>
	public static void OpenForTheDay()
	{
		Click(BottomMenu.Find("FinishButton"));
		Answer();
	}

	/// <summary>
	/// (d) A selling day in the open shop (StartSelling), ended early: the map button's question answered. Returns the day's
	/// report (null on a review day, which has none).
	/// </summary>
	public static Transform SellAndEndDay()
	{
		StartSelling();
		Click(BottomMenu.Find("WorldMapButton"));
		Answer();
		ContainerDayEnd report = Active<ContainerDayEnd>();
		return report == null ? null : report.transform;
	}

	/// <summary>The shop in setup left for the world map: the map button's question answered.</summary>
	public static void LeaveShop()
	{
		Click(BottomMenu.Find("WorldMapButton"));
		Answer();
		StepUntil(() => GuiGlobals.Instance.IsOnWorldMap() && !GuiGlobals.Instance.IsWorldStarted(), "back on the world map");
	}

	/// <summary>The first shop reopened from the world map (its town panel's Your Shop), in setup.</summary>
	public static void ReopenShop()
	{
		Transform map = Active<ContainerMapScroll>().transform;
		Click(map.Find("Panel_Mapscroll/WorldMap/world00"));
		Click(map.Find("Panel_TownMap/YourShop"));
		StepUntil(() => Active<WorldController>() != null && GuiGlobals.Instance.IsWorldStarted() && GuiGlobals.Instance.IsSetupMode(), "the shop open again");
		Frames(1);
	}

	#region Reading and answering the windows
	public static PlayerGlobals PG { get { return PlayerGlobals.Instance; } }

	/// <summary>The object at this path under the UI camera (Container_Front/…, Container_Bottom/…).</summary>
	public static Transform UI(string path) { return GuiGlobals.Instance.GetUICameraTransform().Find(path); }

	public static Transform BottomMenu { get { return UI("Container_Bottom/PanelBottomMenu"); } }

	public static string Label(Transform t, string path) { return t.Find(path).GetComponent<UILabel>().text; }

	/// <summary>The simple message's text while it is open, else null.</summary>
	public static string Message()
	{
		Transform message = UI("Container_Front/Container_SimpleMessage");
		return message.gameObject.activeSelf ? Label(message, "Label") : null;
	}

	public static void CloseMessage() { Click(UI("Container_Front/Container_SimpleMessage/BackButton")); }

	/// <summary>The open question (ContainerSimpleOptionMessage) answered with this button.</summary>
	public static void Answer(string button = "OkButton") { Click(Active<ContainerSimpleOptionMessage>().transform.Find(button)); }

	/// <summary>The entry of a list (a menu's items) whose Name label reads name, or null.</summary>
	public static Transform Entry(Transform list, string name) { return list.Cast<Transform>().FirstOrDefault(t => Label(t, "Name") == name); }

	/// <summary>The Name labels of a list's entries, in order.</summary>
	public static string[] Names(Transform list) { return list.Cast<Transform>().Select(t => Label(t, "Name")).ToArray(); }

	/// <summary>The open item list's entries (ContainerSelectItemMenu: storage, a slot's choices, seeds, gear).</summary>
	public static Transform ItemList { get { return Active<ContainerSelectItemMenu>().transform.Find("Panel_SelectItemScrollview/Table"); } }
	#endregion
}
