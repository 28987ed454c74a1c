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
		// (as GuiGlobals' sound and music do), the date label's grid holds a sprite for each weekday, the decorate menu's
		// table a button for each category of shop decoration (the ones WorldController.UpdateDecoration shows), the crafting
		// window's recipe pane its base item and four ingredient slots and its sort row its four buttons (All, Weapon, Armor,
		// Other), the training window's stat toggles are a radio group with strength chosen, the dungeon preparation holds
		// four belt slots, four pet slots and three companion slots (the caps the code keeps), the battle's rewards,
		// chests and tutorial panes and its four pet buttons start hidden (the code only ever shows them), the bottom menu
		// starts on its menu row (it shows one row at a time), and the contest's world choice holds a button for each
		// storefront's world (named by the world's id).
		EngineHost.RegisterScene("Main", () =>
		{
			GameObject persistent = new GameObject("PersistentController");
			persistent.AddComponent<PersistentController>();
			Transform ui = persistent.transform.Find("Camera");
			ui.Find("Container_Menu/Container_Start/Panel/Buttons/SoundToggle").GetComponent<UIToggle>().startsActive = true;
			ui.Find("Container_Menu/Container_Start/Panel/Buttons/MusicToggle").GetComponent<UIToggle>().startsActive = true;
			// Character creation: the gender toggles, the difficulty toggles and each story group's four choices are radio
			// groups; male and normal start on (as the window's own state does), the story's choices are checked by the code.
			Transform create = ui.Find("Container_Menu/Container_CreateCharacter/Panel");
			_RadioGroup(11, true, create.Find("Buttons/GenderMale"), create.Find("Buttons/GenderFemale"));
			_RadioGroup(12, true, create.Find("NormalToggle"), create.Find("HalfLoanToggle"), create.Find("SandboxToggle"));
			for (int g = 1; g <= 3; g++)
				_RadioGroup(12 + g, false, create.Find("StoryButtons/Group" + g + "/Toggle1"), create.Find("StoryButtons/Group" + g + "/Toggle2"),
					create.Find("StoryButtons/Group" + g + "/Toggle3"), create.Find("StoryButtons/Group" + g + "/Toggle4"));
			Transform days = ui.Find("Container_Top/PanelTopMenu/Info/Labels/Date/Grid");
			foreach (string day in Enum.GetNames(typeof(Constants.Days))) days.Find(day);
			Transform decorCategories = ui.Find("Container_Center/Container_DecorateMenu/Table");
			for (Constants.DecorationCategory c = Constants.DecorationCategory.Roof; c <= Constants.DecorationCategory.Right_Decor; c++) decorCategories.Find(c.ToString());
			Transform crafting = ui.Find("Container_Center/Container_CraftingMenu");
			foreach (string slot in new[] { "BaseItem", "Ingredient0", "Ingredient1", "Ingredient2", "Ingredient3" }) crafting.Find("RecipePane/" + slot);
			foreach (string sort in new[] { "All", "Weapon", "Armor", "Other" }) crafting.Find("SortButtons/" + sort);
			foreach (string stat in new[] { "Strength", "Cardio", "Random" })
			{
				UIToggle toggle = ui.Find("Container_Center/Container_TrainingMenu/TrainButtons/" + stat).GetComponent<UIToggle>();
				toggle.group = 1;
				toggle.startsActive = stat == "Strength";
			}
			Transform prepare = ui.Find("Container_Menu/Container_Map/Panel_TownMap/Panel_Prepare");
			for (int i = 0; i < 4; i++)
			{
				prepare.Find("Belt/BeltItem" + i);
				prepare.Find("Pets/Companion" + i);
				if (i < 3) prepare.Find("Friends/Companion" + i);
			}
			foreach (string pane in new[] { "PaneRewards", "PaneTreasure", "PaneTutorial" })
				ui.Find("Container_Center/Container_PuzzleUI/Panel/" + pane).gameObject.SetActive(false);
			for (int i = 1; i <= 4; i++) ui.Find("Container_Bottom/ContainerPuzzleMenu/PetPower" + i).gameObject.SetActive(false);
			ui.Find("Container_Bottom/PanelBottomMenu/Buttons_Collections").gameObject.SetActive(false);
			Transform contestWorlds = ui.Find("Container_Front/Container_SelectWorld/WorldSelect_Scrollview/Grid");
			foreach (string world in new[] { "world00", "desert00", "isle00" }) contestWorlds.Find(world);
			GameObject gui2D = new GameObject("Gui2DCamera");
			gui2D.AddComponent<Camera>();
			gui2D.AddComponent<Gui2DCamera>();
			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
			new GameObject("ShopFrontController").AddComponent<ShopFrontController>();
			new GameObject("NetworkController").AddComponent<NetworkController>();
		});
		// Shop: the world (its parts and prefabs are placeholders found by name; its fixture prefab is tagged Fixture, which the
		// grid's drag-over asks for), tk2d's camera, and the main camera whose children (Collider, Darkness, Darkest, Darkish)
		// the world finds by name. The neighbour shop prefab's farm holds its plots, each a ButtonCrop whose name ends in its
		// index (OtherShopObject takes every child of the group as a plot), and its boutique the mirror.
		EngineHost.RegisterScene("Shop", () =>
		{
			WorldController world = new GameObject("World").AddComponent<WorldController>();
			world.FixtureSprite.tag = "Fixture";
			Transform fixtures = world.OtherShop.transform.Find("Fixtures");
			for (int i = 0; i < 4; i++) fixtures.Find("Farm/Crop" + i).gameObject.AddComponent<ButtonCrop>();
			fixtures.Find("Boutique/Mirror").gameObject.AddComponent<BoutiqueMirrorObject>();
			new GameObject("2D Camera").AddComponent<tk2dCamera>();
			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
			// The customer prefab's quest bubble starts hidden: a customer shows it only to offer a quest or a gift.
			GameObject.Find("/World").GetComponent<WorldController>().GenericCustomer.transform.Find("Quest").gameObject.SetActive(false);
		});
		// Cutscene: a park visit (its two characters, SelfGraphic and GenericCustomer, are found by name) and the main camera
		// that the characters' speech is placed with. Credits: the same, for the queen's ending (the park sets her as the
		// companion before loading it, and only the cutscene reads and clears that).
		Action cutscene = () =>
		{
			new GameObject("Cutscene").AddComponent<CutsceneController>();
			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
		};
		EngineHost.RegisterScene("Cutscene", cutscene);
		EngineHost.RegisterScene("Credits", cutscene);
		// Puzzle: the dungeon battle and the bag. The main camera, the hero, three follower slots (the companion cap), the
		// battle's managers and the bag's, and the tile beside the bag where a consumable piece is used; the prefabs their
		// fields hold are blanks (see EngineHost). Set here are the scene's values the code relies on and can't ask for by
		// name: the tags the triggers tell hitters by ("Fixture" for the tile), the places and sizes of the colliders that
		// meet (an enemy stands 5 below and 5 behind the hero's line; a piece's cell is a bag cell), the followers' list, the
		// particle names and the two projectiles (arrow, fireball) the battle looks up, and no piece held at the start.
		EngineHost.RegisterScene("Puzzle", () =>
		{
			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
			GameObject hero = new GameObject("Hero");
			hero.tag = "PlayerTag";
			hero.AddComponent<BoxCollider>().size = new Vector3(16f, 32f, 32f);
			hero.AddComponent<HeroScript>();
			FollowerManager followers = new GameObject("Followers").AddComponent<FollowerManager>();
			for (int i = 1; i <= 3; i++)
			{
				GameObject follower = new GameObject("Follower" + i);
				follower.tag = "FollowerTag";
				follower.transform.position = new Vector3(-25f * i, 0f, 0f);
				follower.AddComponent<BoxCollider>().size = new Vector3(16f, 32f, 32f);
				followers.m_Followers.Add(follower.AddComponent<FollowerScript>());
			}
			BattleObjectManager objects = new GameObject("BattleObjectManager").AddComponent<BattleObjectManager>();
			foreach (string name in new[] { "DragonAura", "DustDestroy", "Explosion", "FireExplosion", "Gold", "Heal", "ItemPlace", "Music",
				"Parry", "Ress", "ShieldBuff", "Slash_00", "Slash_01", "Slash_02", "Smoke" })
			{
				ParticleInfo info = (ParticleInfo)Activator.CreateInstance(typeof(ParticleInfo), true);
				info.m_ParticleName = name;
				info.m_ParticleSystem = EngineHost.Prefab(name).AddComponent<ParticleSystem>();
				objects.m_Particleinfos.Add(info);
			}
			foreach (string name in new[] { "Arrow", "Fireball" })
			{
				GameObject projectile = EngineHost.Prefab(name);
				projectile.tag = "Projectile";
				projectile.AddComponent<BoxCollider>().size = new Vector3(8f, 8f, 32f);
				objects.m_Projectiles.Add(projectile.AddComponent<ProjectileScript>());
			}
			BattleManager battle = new GameObject("BattleManager").AddComponent<BattleManager>();
			BoxCollider enemy = battle.m_EnemyTemplate.GetComponent<BoxCollider>();
			enemy.size = new Vector3(32f, 32f, 32f);
			enemy.isTrigger = true;
			battle.m_SceneManager = new GameObject("Scene").AddComponent<ScenePropManager>();
			new GameObject("InventoryScript").AddComponent<InventoryScript>().m_SelectedObject = null;
			new GameObject("PuzzlePieceManager").AddComponent<PuzzlePieceManager>().m_Template.m_Template.GetComponent<BoxCollider>().size
				= new Vector3(32f, 32f, 32f);
			GameObject tile = new GameObject("RemoveItemTile");
			tile.tag = "Fixture";
			tile.transform.position = new Vector3(160f, 1000f, 0f);
			BoxCollider tileBox = tile.AddComponent<BoxCollider>();
			tileBox.size = new Vector3(96f, 96f, 64f);
			tileBox.isTrigger = true;
			tile.AddComponent<RemoveItemTile>();
		});
		// GameOver: its sound player and nothing else (the code offers no way back from it).
		EngineHost.RegisterScene("GameOver", () => new GameObject("GameOverController").AddComponent<GameOverController>());
	}

	/// <summary>Toggles that form a radio group in the scene (group numbers are the whole scene's), the first on if firstOn.</summary>
	static void _RadioGroup(int group, bool firstOn, params Transform[] toggles)
	{
		foreach (Transform t in toggles) t.GetComponent<UIToggle>().group = group;
		toggles[0].GetComponent<UIToggle>().startsActive = firstOn;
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
