// The player: the host's part of a Unity player for this game (the scene table, the first scene, the frame loop).
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game as a built Unity player would: the scene table says which of the game's scripts each scene's root
/// holds (scenes and art aren't written: what the scripts look up there is a placeholder, see EngineHost), then
/// `Loading` is loaded and frames run. Tests start the game through Start() too.
/// </summary>
public static class Player
{
	/// <summary>The scene table: the root objects of each scene, with the scripts the code expects there.</summary>
	public static void RegisterScenes()
	{
		EngineHost.RegisterScene("Loading", () =>
		{
			GameObject label = new GameObject("LoadingText");
			label.AddComponent<tk2dTextMesh>();
			label.AddComponent<LoadingText>();
		});
		// Main: the game's start class with the UI camera ("Camera") and the other kept parts below it (placeholders), the
		// 2D UI camera, the camera that shows the shop behind the start menu, and the network client. Set here are only the
		// scene's values the code relies on and can't ask for by name: the start menu's sound and music toggles start on
		// (as GuiGlobals' sound and music do), and the date label's grid holds a sprite for each weekday.
		EngineHost.RegisterScene("Main", () =>
		{
			GameObject persistent = new GameObject("PersistentController");
			persistent.AddComponent<PersistentController>();
			Transform ui = persistent.transform.Find("Camera");
			ui.Find("Container_Menu/Container_Start/Panel/Buttons/SoundToggle").GetComponent<UIToggle>().startsActive = true;
			ui.Find("Container_Menu/Container_Start/Panel/Buttons/MusicToggle").GetComponent<UIToggle>().startsActive = true;
			Transform days = ui.Find("Container_Top/PanelTopMenu/Info/Labels/Date/Grid");
			foreach (string day in Enum.GetNames(typeof(Constants.Days))) days.Find(day);
			GameObject gui2D = new GameObject("Gui2DCamera");
			gui2D.AddComponent<Camera>();
			gui2D.AddComponent<Gui2DCamera>();
			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
			new GameObject("ShopFrontController").AddComponent<ShopFrontController>();
			new GameObject("NetworkController").AddComponent<NetworkController>();
		});
		// Shop: the world (its parts and prefabs are placeholders found by name), tk2d's camera, and the main camera whose
		// children (Collider, Darkness, Darkest, Darkish) the world finds by name.
		EngineHost.RegisterScene("Shop", () =>
		{
			new GameObject("World").AddComponent<WorldController>();
			new GameObject("2D Camera").AddComponent<tk2dCamera>();
			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
			// The customer prefab's quest bubble starts hidden: a customer shows it only to offer a quest or a gift.
			GameObject.Find("/World").GetComponent<WorldController>().GenericCustomer.transform.Find("Quest").gameObject.SetActive(false);
		});
	}

	/// <summary>A fresh start: the data folders, the scene table, and the first scene, `Loading`.</summary>
	public static void Start(string dataPath, string persistentDataPath)
	{
		EngineHost.Reset(dataPath, persistentDataPath);
		RegisterScenes();
		EngineHost.LoadFirstScene("Loading");
	}

	/// <summary>Runs the game until Application.Quit or the number of frames on the command line (60 a second of game time).</summary>
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		string dir = Directory.GetCurrentDirectory();
		Start(Path.Combine(dir, "Game_Data"), Path.Combine(dir, "PersistentData"));
		EngineHost.Run(frames);
		Console.WriteLine("Player: stopped after {0} frames ({1:F2} s of game time){2}; scenes loaded: {3}", EngineHost.Frame,
			Time.time, EngineHost.QuitRequested ? " at Application.Quit" : "", string.Join(", ", EngineHost.LoadedScenes));
		return 0;
	}
}
