using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>Save slots, the shop preview behind the main menu, a new game and the world map.</summary>
public class SaveSlotsAndMapTests
{
	/// <summary>The start button's slot list (behind its Steam check), then the empty slot 1: character creation.</summary>
	static Transform ToCharacterCreation()
	{
		Harness.ToStartMenu();
		Harness.Click(OpenSlots().GetChild(1));
		return Harness.Active<ContainerCreateCharacter>().transform.Find("Panel");
	}

	/// <summary>The first shop opened, a day sold and the day's report left for the map (the day passes, slot 0 is autosaved).</summary>
	static string ToMapAfterFirstShop()
	{
		string dir = Harness.ToFirstShop();
		Harness.Click(SellAndEndDay().Find("BackButton"));
		Harness.StepUntil(() => GuiGlobals.Instance.IsOnWorldMap(), "back on the map");
		return dir;
	}

	/// <summary>The settings' Save button (the overlay's settings, opened from the scene's button): the slot list to save in.</summary>
	static Transform OpenSaveSlots()
	{
		GuiGlobals.Instance.GetOverlayScript().OpenSettings();
		Harness.Frames(1);
		Harness.Click(Harness.Active<SettingsWindow>().transform.Find("Grid/Save"));
		return Harness.Active<ContainerGameData>().transform.Find("Panel_DataButtons/Grid");
	}

	/// <summary>What a slot button shows: its empty text, or its title, name and date; and whether it can be clicked.</summary>
	static string Slot(Transform grid, int i)
	{
		Transform s = grid.GetChild(i);
		string shown = s.Find("LabelEmpty").gameObject.activeSelf ? Label(s, "LabelEmpty")
			: Label(s, "Labels") + " " + Label(s, "Labels/Name") + " " + Label(s, "Labels/Date");
		return shown + (s.GetComponent<UIButton>().isEnabled ? "" : " (off)");
	}

	/// <summary>The restart's question answered yes: the game goes back to Loading, then Main's start menu.</summary>
	static void ConfirmRestart()
	{
		Answer();
		Harness.StepUntil(() => EngineHost.LoadedScenes.Contains("Loading"), "the restart");
		WaitForStartMenu();
	}

	/// <summary>The overlay's restart button, confirmed.</summary>
	static void BackToMainMenu()
	{
		GuiGlobals.Instance.GetOverlayScript().RestartApp();
		Harness.Frames(1);
		ConfirmRestart();
	}

	static string Sprite(Transform t, string path) { return t.Find(path).GetComponent<tk2dBaseSprite>().CurrentSprite.name; }

	static string Json(PlayerGlobals pg) { return System.Text.Json.JsonSerializer.Serialize(pg, new System.Text.Json.JsonSerializerOptions { IncludeFields = true }); }

	/// <summary>A game saved in slot 1 through the settings' slot list, the game left for the main menu, and slot 1 loaded from the start button's list.</summary>
	[Fact]
	public void ASaveInASlotLoadsBackTheWholeGameFromTheMainMenu()
	{
		ToMapAfterFirstShop();
		PlayerGlobals pg = PlayerGlobals.Instance;
		pg.AddItemToStorage("sword00", 2);
		pg.AddItemToStorage("herb00", 5);
		pg.AddOutfit("Self_Clothing_U_01");
		pg.AddAffinityPoints("warrior00", 7);
		pg.Unlock(Constants.UnlockId.Unlock_Park);
		Transform grid = OpenSaveSlots();
		Assert.Equal(new[] { "AutoSave Data (off)", "New Save File 1" }, Enumerable.Range(0, grid.childCount).Select(i => Slot(grid, i)));
		Harness.Click(grid.GetChild(1));
		Assert.Null(Harness.Active<ContainerGameData>());
		string saved = Json(pg);

		pg.AddGold(777);
		pg.AddItemToStorage("sword00", 1);
		OpenSaveSlots();
		Harness.Active<ContainerGameData>().OnClickMainMenu();
		Harness.Frames(1);
		ConfirmRestart();
		grid = OpenSlots();
		Assert.Equal(new[] { "[ffed00]Load AutoSave Data[-] Tester Yr1 Jan 2", "[ffed00]Load Save File[-] Tester Yr1 Jan 2", "Start New Game" },
			Enumerable.Range(0, grid.childCount).Select(i => Slot(grid, i)));
		Assert.Equal(new[] { "Skin_Fair00_00", "Self_Hair_M_00", "Self_Clothing_U_00" },
			new[] { "Character", "Character/Hair", "Character/Clothing" }.Select(p => Sprite(grid.GetChild(1), p)));
		Harness.Click(grid.GetChild(1));

		Assert.True(GuiGlobals.Instance.IsOnWorldMap());
		Assert.Null(Harness.Active<ContainerGameData>());
		Assert.Equal(saved, Json(pg));
		Assert.Equal(new object[] { 500L, 2, 5, 7f, "Tester's Tools" }, new object[] { pg.GetGold(), pg.GetStoredItemQuantity("sword00"),
			pg.GetStoredItemQuantity("herb00"), pg.GetAffinityPoints("warrior00"), pg.GetWorldName("world00") });
		Assert.True(pg.IsQuestUnlocked(Constants.UnlockId.Unlock_Park) && pg.IsQuestUnlocked(Constants.UnlockId.Purchase_First_Shop));
		Assert.Equal(1, pg.GetSaveSlotNumber());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The slots' questions and refusals: the settings' Save button refuses before the first shop; a new game's list has its
	/// autosave slot off; a used slot is overwritten only after its question, and a file deleted only after its question.
	/// </summary>
	[Fact]
	public void SlotsAskBeforeOverwritingOrDeletingAndRefuseWhatTheyCannotDo()
	{
		string newGame = Harness.ToWorldMap();
		GuiGlobals.Instance.GetOverlayScript().OpenSettings();
		Harness.Frames(1);
		Harness.Click(Harness.Active<SettingsWindow>().transform.Find("Grid/Save"));
		Assert.Null(Harness.Active<ContainerGameData>());
		Assert.Equal("Cannot Save at this time\nTry saving from the World Map", Message());
		Assert.False(Directory.Exists(Path.Combine(newGame, "Data", "SaveData")));
		GuiGlobals.Instance.OpenLoadData();
		Transform grid = Harness.Active<ContainerGameData>().transform.Find("Panel_DataButtons/Grid");
		Assert.Equal(new[] { "No AutoSave Data (off)", "Start New Game" }, Enumerable.Range(0, grid.childCount).Select(i => Slot(grid, i)));
		Harness.Click(grid.GetChild(0));
		Assert.Null(Harness.Active<ContainerCreateCharacter>());
		Harness.Click(Harness.Active<ContainerGameData>().transform.Find("Panel/BackButton"));

		string dir = ToMapAfterFirstShop();
		string file = Path.Combine(dir, "Data", "SaveData", "_SaveFile_1");
		Harness.Click(OpenSaveSlots().GetChild(1));
		string first = File.ReadAllText(file);
		PlayerGlobals.Instance.AddGold(300);
		grid = OpenSaveSlots();
		Assert.Equal(new[] { "AutoSave Data (off)", "[ffed00]Save File 1[-] Tester Yr1 Jan 2", "New Save File 2" },
			Enumerable.Range(0, grid.childCount).Select(i => Slot(grid, i)));
		Harness.Click(grid.GetChild(1));
		Transform question = Harness.Active<ContainerSimpleOptionMessage>().transform;
		Assert.Equal("This will overwrite current saved data", Label(question, "Label"));
		Harness.Click(question.Find("BackButton"));
		Assert.Equal(first, File.ReadAllText(file));
		Harness.Click(grid.GetChild(1));
		Harness.Click(question.Find("OkButton"));
		Assert.NotEqual(first, File.ReadAllText(file));

		GuiGlobals.Instance.OpenLoadData();
		grid = Harness.Active<ContainerGameData>().transform.Find("Panel_DataButtons/Grid");
		Harness.Click(grid.GetChild(1).Find("BackButton"));
		Assert.Equal("Are you sure you want to delete this file?", Label(question, "Label"));
		Harness.Click(question.Find("BackButton"));
		Assert.True(File.Exists(file));
		Harness.Click(grid.GetChild(1).Find("BackButton"));
		Harness.Click(question.Find("OkButton"));
		Assert.False(File.Exists(file));
		Assert.True(File.Exists(Path.Combine(dir, "Data", "SaveData", "_SaveFile_0")));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The gender, the look's arrows (wrapping), the name, Easy mode, the story's choices, the loan paid by dad, then the map.</summary>
	[Fact]
	public void ANewGameTakesTheChosenLookNameModeAndChoicesToTheWorldMap()
	{
		Transform panel = ToCharacterCreation();
		Transform buttons = panel.Find("Buttons");
		Harness.Click(buttons.Find("GenderFemale"));
		string randomName = Label(buttons, "Name/Label");
		Harness.Click(buttons.Find("GenderFemale"));
		Assert.Equal(randomName, Label(buttons, "Name/Label"));
		Assert.Contains(randomName, new[] { "Ada", "Brynn", "Celia", "Dahlia", "Elin", "Freya", "Greta", "Hazel", "Iris", "Juna", "Lena", "Mira", "Nell", "Rosalind", "Tess" });
		Harness.Click(buttons.Find("HairNextArrow"));
		Harness.Click(buttons.Find("HairNextArrow"));
		Harness.Click(buttons.Find("HColorPrevArrow"));
		Harness.Click(buttons.Find("SkinNextArrow"));
		Harness.Click(buttons.Find("ClothingPrevArrow"));
		buttons.Find("Name/Label").GetComponent<UILabel>().text = "Wren";
		Harness.Click(panel.Find("HalfLoanToggle"));
		Harness.Click(buttons.Find("SubmitButton"));

		Transform story = panel.Find("StoryButtons");
		string[] choices = { "Get rich", "Honesty", "A cat" };
		for (int g = 1; g <= 3; g++)
		{
			story.Find("Group" + g + "/Toggle" + (g + 1) + "/Label").GetComponent<UILabel>().text = choices[g - 1];
			Harness.Click(story.Find("Group" + g + "/Toggle" + (g + 1)));
		}
		Harness.Click(story.Find("FakeDone"));
		string storyText = Label(story, "DoneButton/Text");
		Assert.Equal("Wren's Total Loan: [ffff66]50,000[-] Gold", Label(story, "Accents/Label"));
		Harness.Click(story.Find("DoneButton"));
		Harness.StepUntil(() => Harness.Active<ContainerCreateCharacter>() == null && GuiGlobals.Instance.IsOnWorldMap(), "the world map open");

		PlayerGlobals pg = PlayerGlobals.Instance;
		Assert.Equal(new object[] { "Wren", 'f', "Skin_Tan00_00", "Self_Hair_F_02", "6b8e23", "Self_Clothing_U_01" },
			new object[] { pg.GetPlayerName(), pg.GetPlayerGender(), pg.GetSelfSkin(), pg.GetSelfHair(), pg._characterData.hairColorId, pg._characterData.clothingId });
		Assert.Equal(new[] { "Get rich", "Honesty", "A cat" }, new[] { pg._characterData.pref_dream, pg._characterData.pref_value, pg._characterData.pref_pet });
		Assert.Equal(new[] { "Get rich", "Honesty", "A cat" }, new[] { 1, 2, 3 }.Select(g => PlayerPrefs.GetString("_SaveFile_1:Group" + g)));
		Assert.Equal(Constants.GameMode.Easy, pg.GetGameMode());
		Assert.StartsWith("[ffcc66]Some NPC[-]: Congratulations [86ACBF]Wren[-], you're done with school. Your student loans add up to [ffff66]50,000[-] Gold. But your dad paid it for you.", storyText);
		Assert.Equal(0, pg.GetOwedAmount());
		Assert.Equal(1000, pg.GetGold());
		Assert.Equal(1, pg.GetSaveSlotNumber());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>Sandbox mode notes once that it earns no badges; Story mode owes the whole loan, due in the loan curve's weeks.</summary>
	[Fact]
	public void SandboxNotesItsBadgesOnceAndStoryModeOwesTheWholeLoan()
	{
		Transform panel = ToCharacterCreation();
		Harness.Click(panel.Find("SandboxToggle"));
		Assert.Equal(Constants.GameMode.Sandbox, PlayerGlobals.Instance.GetGameMode());
		Transform note = UI("Container_Front/Container_SimpleMessage");
		Assert.True(note.gameObject.activeSelf);
		Assert.Equal("NOTE:\nYou cannot earn Badges in Easy Mode", Label(note, "Label"));
		Assert.Equal(1, PlayerPrefs.GetInt("HasSeenEasyWarning"));
		Harness.Click(note.Find("BackButton"));
		Harness.Click(panel.Find("NormalToggle"));
		Assert.Equal(Constants.GameMode.Story, PlayerGlobals.Instance.GetGameMode());
		Harness.Click(panel.Find("SandboxToggle"));
		Assert.False(note.gameObject.activeSelf);
		Harness.Click(panel.Find("NormalToggle"));

		Harness.Click(panel.Find("Buttons/SubmitButton"));
		string name = PlayerGlobals.Instance.GetPlayerName();
		Harness.Click(panel.Find("StoryButtons/FakeDone"));
		Assert.Equal(string.Format("[ffcc66]Some NPC[-]: Congratulations [86ACBF]{0}[-], you're done with school. Your student loans add up to [ffff66]100,000[-] Gold."
			+ " Please pay in 16 weeks time or you will die.\n[86ACBF]{0}[-]: I don't have any money what should I do?\n[ffcc66]Some NPC[-]: Open up a shop or something."
			+ "\n[86ACBF]{0}[-]: Okay.", name), Label(panel, "StoryButtons/DoneButton/Text"));
		Harness.Click(panel.Find("StoryButtons/DoneButton"));
		Harness.StepUntil(() => Harness.Active<ContainerCreateCharacter>() == null && GuiGlobals.Instance.IsOnWorldMap(), "the world map open");
		Assert.Equal(new object[] { Constants.GameMode.Story, 100000, 1000L },
			new object[] { PlayerGlobals.Instance.GetGameMode(), PlayerGlobals.Instance.GetOwedAmount(), PlayerGlobals.Instance.GetGold() });
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>A new game's map: the open worlds, the locked ones with what opens them, the gold and the week's payment; a town opens its panel by category.</summary>
	[Fact]
	public void TheWorldMapListsTheWorldsAndATownOpensItsPanelByCategory()
	{
		Harness.ToWorldMap();
		Transform map = Harness.Active<ContainerMapScroll>().transform;
		Transform worlds = map.Find("Panel_Mapscroll/WorldMap");
		Assert.Equal(new[] { "world00 village00 [FFD035]Starter Town[-]\nA quiet town by the river new", "forest00 forest00 [FFD035]Forest[-]\nWoods full of critters new",
			"desert00 lock00 [FFD035]Desert Town[-]\nBuy a storefront in Desert Town", "desert01 lock00 [FFD035]Desert Dunes[-]\nBeat the Forest Depths",
			"cave00 lock00 [FFD035]Crystal Cave[-]\nHear about the cave" },
			Enumerable.Range(0, worlds.childCount).Select(i => worlds.GetChild(i)).Where(t => t.gameObject.activeSelf)
				.Select(t => t.name + " " + t.GetComponent<UISprite>().spriteName + " " + Label(t, "Info/Label") + (t.Find("New").gameObject.activeSelf ? " new" : "")));
		Assert.Contains("warrior00", PlayerGlobals.Instance.GetUnlockedClasses());
		Assert.Contains("blacksmith00", PlayerGlobals.Instance.GetUnlockedClasses());
		Assert.Equal("[00ff00]100[-]G\nDUE", Label(UI("Container_Top"), "PanelTopMenu/Info/Labels/Owed"));
		Assert.Equal("[ffcc33]1,000[-]G", Label(UI("Container_Top"), "PanelTopMenu/Info/Labels/Gold"));

		Transform town = map.Find("Panel_TownMap");
		Harness.Click(worlds.Find("world00"));
		Assert.Equal("world00", PlayerGlobals.Instance.GetCurrentWorld());
		Assert.True(town.gameObject.activeSelf && town.Find("Purchase").gameObject.activeSelf && !town.Find("YourShop").gameObject.activeSelf);
		Assert.Equal("500", Label(town, "Purchase/Cost"));
		Harness.Click(town.Find("BackButton"));
		Harness.Click(worlds.Find("forest00"));
		Assert.Equal("forest00", PlayerGlobals.Instance.GetCurrentWorld());
		Assert.False(town.Find("Purchase").gameObject.activeSelf);
		Transform dungeons = town.Find("DungeonButtons");
		Assert.Equal("dungeon00 Starter Dungeon FREE ENTRY", string.Join(",", Enumerable.Range(0, dungeons.childCount).Select(i => dungeons.GetChild(i))
			.Select(d => d.name + " " + Label(d, "Label") + " " + Label(d, "Cost"))));
		Harness.Click(town.Find("BackButton"));
		Assert.False(town.gameObject.activeSelf);

		Harness.Click(worlds.Find("desert00"));
		Assert.Equal("forest00", PlayerGlobals.Instance.GetCurrentWorld());
		Assert.False(town.gameObject.activeSelf);
		Assert.True(worlds.Find("desert00/Info").gameObject.activeSelf && !worlds.Find("desert00/Info/EnterButton").gameObject.activeSelf);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The park and the cave join the map when their quests are done; the cave's panel lists its open dungeon and records its warning, the park's opens its faces.</summary>
	[Fact]
	public void TheParkAndTheCaveOpenWithTheirQuestsAndBranchTheirPanels()
	{
		Harness.ToWorldMap();
		PlayerGlobals pg = PlayerGlobals.Instance;
		pg.Unlock(Constants.UnlockId.Unlock_Park);
		pg.Unlock(Constants.UnlockId.unlock_cave);
		pg.Unlock(Constants.UnlockId.unlock_crystal_1);
		GuiGlobals.Instance.ShowWorldMap();
		Harness.Frames(1);
		Transform map = Harness.Active<ContainerMapScroll>().transform;
		Transform worlds = map.Find("Panel_Mapscroll/WorldMap");
		Transform town = map.Find("Panel_TownMap");
		Assert.Equal(new[] { "park00 new", "cave00 new" }, new[] { "park00", "cave00" }.Select(id => worlds.Find(id))
			.Select(t => (t.gameObject.activeSelf ? t.GetComponent<UISprite>().spriteName : "hidden") + (t.Find("New").gameObject.activeSelf ? " new" : "")));
		Harness.Click(worlds.Find("cave00"));
		Transform dungeons = town.Find("DungeonButtons");
		Assert.Equal("cave_dungeon Cave Mouth 300", string.Join(",", Enumerable.Range(0, dungeons.childCount).Select(i => dungeons.GetChild(i))
			.Select(d => d.name + " " + Label(d, "Label") + " " + Label(d, "Cost"))));
		Assert.True(pg.HasSeenTutorial("unlock_companions") && pg.HasSeenTutorial("unlock_companions_no_tutorial"));
		Harness.Click(town.Find("BackButton"));
		Harness.Click(worlds.Find("park00"));
		Assert.Equal("park00", pg.GetCurrentWorld());
		Assert.True(town.Find("Panel_Chars").gameObject.activeSelf && !town.Find("Purchase").gameObject.activeSelf && !town.Find("YourShop").gameObject.activeSelf);
		Assert.True(pg.HasSeenTutorial("park00"));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>Back at the main menu, the shop behind it is the autosaved first shop (its style, its level's width) with its keeper's look.</summary>
	[Fact]
	public void TheMainMenuShowsTheAutosavedShopAndItsKeeper()
	{
		ToMapAfterFirstShop();
		BackToMainMenu();

		Transform front = Harness.Active<ShopFrontController>().transform;
		Assert.Equal(new[] { "Skin_Fair00_00", "Self_Hair_M_00", "Self_Clothing_U_00", "roof2", "tile-woodfloor" }, new[] { Sprite(front, "SelfGraphic"),
			Sprite(front, "SelfGraphic/Hair"), Sprite(front, "SelfGraphic/Clothing"), Sprite(front, "Shopfront/WallBase/TileTop"), Sprite(front, "Shopfront/Floor") });
		Assert.Equal((Color)new Color32(0x73, 0x4d, 0x46, 255), front.Find("SelfGraphic/Hair").GetComponent<tk2dSprite>().color);
		Assert.Equal(new Vector2(104, 128), front.Find("Shopfront/WallBase").GetComponent<tk2dSlicedSprite>().dimensions);
		Assert.Equal(new Vector2(96, 160), front.Find("Shopfront/Ground").GetComponent<tk2dTiledSprite>().dimensions);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The preview's other cases: no autosave hides it; an autosave from before the first shop (with an outfit that hides the
	/// hair) still shows the keeper; an autosave whose key line is empty is deleted.
	/// </summary>
	[Fact]
	public void ThePreviewHidesWithoutAnAutosaveShowsAKeeperWithoutAShopAndDropsAnEmptyKey()
	{
		string dir = Harness.ToWorldMap();
		Assert.Null(Harness.Active<ShopFrontController>());
		PlayerGlobals.Instance.SetSelfClothing("Self_Clothing_Hood_00");
		PlayerGlobals.Instance.AutoSaveExternal();
		BackToMainMenu();
		Transform front = Harness.Active<ShopFrontController>().transform;
		Assert.Equal("Self_Clothing_Hood_00", Sprite(front, "SelfGraphic/Clothing"));
		Assert.Equal(0, ((Color32)front.Find("SelfGraphic/Hair").GetComponent<tk2dSprite>().color).a);
		Assert.Empty(EngineHost.Errors);

		string autosave = Path.Combine(dir, "Data", "SaveData", "_SaveFile_0");
		File.WriteAllText(autosave, "\n" + File.ReadAllText(autosave));
		BackToMainMenu();
		Assert.False(File.Exists(autosave));
		Assert.Empty(EngineHost.Errors);
	}
}
