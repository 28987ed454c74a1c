using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using static Harness;

/// <summary>Crafting, the merchant, training, the park and the story.</summary>
public class CraftMerchantTrainingTests
{
	/// <summary>The first shop in setup mode with a shop action's bottom menu button shown, as a special customer's visit leaves it.</summary>
	static void ToShopWith(Constants.UnlockId action)
	{
		Harness.ToFirstShop();
		PG.Unlock(action);
		GuiGlobals.Instance.RefreshBottomPanel();
	}

	static Transform MenuButton(Constants.MenuButton button) { return BottomMenu.Find("Buttons/MenuImageButton" + (int)button); }

	#region Crafting
	/// <summary>The owned recipes are listed; more counts up to what storage holds; craft takes the price, the base items and the ingredients and stores the results.</summary>
	[Fact]
	public void CraftingTakesThePriceAndIngredientsAndAddsTheCraftedItems()
	{
		ToShopWith(Constants.UnlockId.Blacksmith_Crafting);
		PG.AddRecipe("gun_walnut00_recipe");
		PG.AddRecipe("sword_stone_00_recipe");
		PG.AddItemToStorage("gun00", 2);
		PG.AddItemToStorage("walnut00", 7);
		PG.AddItemToStorage("sword00", 1);
		PG.AddItemToStorage("stone00", 2);

		Harness.Click(MenuButton(Constants.MenuButton.Craft));
		Transform menu = Harness.Active<ContainerCraftingMenu>().transform, grid = menu.Find("Panel_CraftScrollview/Grid");
		Assert.Equal(new[] { "Walnut Pistol", "Stone Edge" }, Names(grid));
		Harness.Click(Entry(grid, "Walnut Pistol"));
		Harness.Click(menu.Find("RecipeInfo/MoreArrow"));
		Assert.Null(Message());
		Harness.Click(menu.Find("RecipeInfo/MoreArrow"));
		Assert.Equal("Not enough resources to craft this item", Message());
		CloseMessage();
		Assert.Equal("2", Label(menu, "RecipeInfo/Count/Label"));
		Assert.Equal("[ffffff]80[-]", Label(menu, "RecipeInfo/Cost"));
		Assert.Equal("[B7FFC1]2[-]/2", Label(menu, "RecipePane/BaseItem/Label"));
		Assert.Equal("[B7FFC1]6[-]/7", Label(menu, "RecipePane/Ingredient0/Label"));
		Harness.Click(menu.Find("CraftButton"));

		Assert.Equal(420, PG.GetGold());
		Assert.Equal(0, PG.GetStoredItemQuantity("gun00"));
		Assert.Equal(1, PG.GetStoredItemQuantity("walnut00"));
		Assert.Equal(2, PG.GetStoredItemQuantity("gun_walnut00"));
		Harness.StepUntil(() => menu.Find("CraftButton").GetComponent<UIButton>().isEnabled, "the craft button back");
		Harness.Click(Entry(grid, "Stone Edge"));
		Harness.Click(menu.Find("CraftButton"));
		Assert.Equal(380, PG.GetGold());
		Assert.Equal(1, PG.GetStoredItemQuantity("sword_stone_00"));
		Assert.Equal(0, PG.GetStoredItemQuantity("stone00") + PG.GetStoredItemQuantity("walnut00") + PG.GetStoredItemQuantity("sword00"));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>Sorting keeps a category's recipes; less stops at one; a craft that gold or storage can't cover changes nothing.</summary>
	[Fact]
	public void CraftingSortsByCategoryAndRefusesWhatGoldOrStorageCantCover()
	{
		ToShopWith(Constants.UnlockId.Blacksmith_Crafting);
		PG.AddRecipe("gun_walnut00_recipe");
		PG.AddRecipe("piratehat_beak00_recipe");
		PG.AddItemToStorage("gun00", 1);
		PG.AddItemToStorage("walnut00", 3);
		Harness.Click(MenuButton(Constants.MenuButton.Craft));
		Transform menu = Harness.Active<ContainerCraftingMenu>().transform, grid = menu.Find("Panel_CraftScrollview/Grid");

		Harness.Click(menu.Find("SortButtons/Armor"));
		Assert.Equal(new[] { "Feathered Hat" }, Names(grid));
		Harness.Click(grid.GetChild(0));
		Harness.Click(menu.Find("RecipeInfo/LessArrow"));
		Assert.Equal("1", Label(menu, "RecipeInfo/Count/Label"));
		Assert.Equal("[E68F8F]1[-]/0", Label(menu, "RecipePane/BaseItem/Label"));
		Harness.Click(menu.Find("CraftButton"));
		Assert.Equal("Not enough resources.", Message());
		CloseMessage();
		Assert.Equal(0, PG.GetStoredItemQuantity("piratehat_beak00"));

		Harness.Click(menu.Find("SortButtons/All"));
		Harness.Click(Entry(grid, "Walnut Pistol"));
		PG.SubtractGold(PG.GetGold() - 39);
		Harness.Click(menu.Find("CraftButton"));
		Assert.Equal("Not enough resources.", Message());
		Assert.Equal(39, PG.GetGold());
		Assert.Equal(3, PG.GetStoredItemQuantity("walnut00"));
		Assert.Equal(0, PG.GetStoredItemQuantity("gun_walnut00"));
	}
	#endregion

	#region The merchant
	/// <summary>
	/// The products whose unlock is done and that aren't owned are listed; buying takes the price and adds the recipe or
	/// outfit (which leave the list) or the item (which stays), each recorded; a product dearer than the gold is refused.
	/// </summary>
	[Fact]
	public void MerchantSellsUnlockedProductsNotOwnedAndRecordsThePurchase()
	{
		ToShopWith(Constants.UnlockId.Merchant_Selling);
		PG.AddGold(1000);
		Analytics.Events.Clear();
		Harness.Click(MenuButton(Constants.MenuButton.Merchant));
		Transform menu = Harness.Active<ContainerMerchantMenu>().transform, grid = menu.Find("Panel_MerchantScrollview/Grid");
		string[] listed = Names(grid);
		Assert.Contains("Walnut Pistol Recipe", listed);
		Assert.Contains("Adopt Whiskers", listed);
		Assert.DoesNotContain("Adopt Biscuit", listed);
		Assert.DoesNotContain("Canvas Bag", listed);

		foreach (string product in new[] { "Walnut Pistol Recipe", "Deep Hood", "Red Tonic" })
		{
			Harness.Click(Entry(grid, product));
			Harness.Click(menu.Find("BuyButton"));
		}
		Assert.Equal(1500 - 300 - 600 - 50, PG.GetGold());
		Assert.True(PG.DoesRecipeExist("gun_walnut00_recipe"));
		Assert.True(PG.DoesOutfitExist("outfit_hood00"));
		Assert.Equal(1, PG.GetStoredItemQuantity("potion00"));
		Harness.Frames(1);
		Assert.Null(Entry(grid, "Walnut Pistol Recipe"));
		Assert.Null(Entry(grid, "Deep Hood"));
		Assert.NotNull(Entry(grid, "Red Tonic"));
		Assert.Equal(new[] { "merchantPurchase" }, Analytics.Events.Select(e => e.Key).Distinct());
		Assert.Equal(new object[] { "Recipe", "prod_gun_recipe", 1200L }, Analytics.Events[0].Value.Values);
		Assert.Equal("outfit_hood00", Analytics.Events[1].Value["id"]);

		Harness.Click(Entry(grid, "Lucky Bag"));
		Harness.Click(menu.Find("BuyButton"));
		Assert.Equal("You don't have enough money :(", Message());
		Assert.Equal(550, PG.GetGold());
		Assert.False(PG.DoesBagExist("bag01"));
		Assert.Equal(3, Analytics.Events.Count);
		Assert.Empty(EngineHost.Errors);
	}
	#endregion

	#region Training
	/// <summary>
	/// Training with an item from storage and without raises a stat for the training cost, a level costs the same and
	/// raises level and HP; weapon and armour are equipped from storage and unequipped; refused for gold, storage and buttons stay.
	/// </summary>
	[Fact]
	public void TrainingRaisesStatsAndLevelForGoldAndEquipsGear()
	{
		ToShopWith(Constants.UnlockId.Training_Grounds);
		PG.AddItemToStorage("bottle_stone00", 2);
		PG.AddItemToStorage("herb00", 1);
		PG.AddItemToStorage("sword00", 1);
		PG.AddItemToStorage("shield00", 1);
		Harness.Click(MenuButton(Constants.MenuButton.Training));
		Transform menu = Harness.Active<ContainerTrainingMenu>().transform;
		UIButton train = menu.Find("TrainButton").GetComponent<UIButton>();
		Assert.Equal("Cost: [FFCF34]200[-]G", Label(menu, "Cost"));

		Harness.Click(menu.Find("Item"));
		Transform items = ItemList;
		Assert.Equal(new[] { "Stone Salts", "Green Herb" }, Names(items).OrderByDescending(n => n));
		Harness.Click(Entry(items, "Stone Salts"));
		Assert.Null(Harness.Active<ContainerSelectItemMenu>());
		Assert.StartsWith("1x [B7FFC1]Stone Salts[-]", Label(menu, "Item/Label"));
		Harness.Click(train.transform);
		Assert.Equal(300, PG.GetGold());
		Assert.Equal(1, PG.GetStoredItemQuantity("bottle_stone00"));
		Assert.True(PG.GetStrBonusFlat() + PG.GetStrPercent() > 0);
		Harness.StepUntil(() => train.isEnabled, "training over");
		Harness.Click(menu.Find("TrainButtons/Cardio"));
		Harness.Click(train.transform);
		Assert.Equal(100, PG.GetGold());
		Assert.True(PG.GetDefBonusFlat() + PG.GetDefPercent() > 0);
		Harness.StepUntil(() => train.isEnabled, "training over");

		PG.AddGold(100);
		Harness.Click(menu.Find("LevelButton"));
		Harness.StepUntil(() => train.isEnabled, "the level up over");
		Assert.Equal(2, PG.GetCharacterLevel());
		Assert.Equal(110, PG.GetCharacterHP());
		Assert.Equal("[B8FFC1]2[-]", Label(menu, "LVL"));
		Assert.Equal(0, PG.GetGold());

		Harness.Click(menu.Find("Equipment/Weapon"));
		Harness.Click(Entry(items, "Iron Sword"));
		Harness.Click(menu.Find("Equipment/Armor"));
		Harness.Click(Entry(items, "Round Shield"));
		Assert.Equal("sword00", PG.GetSelfWeapon());
		Assert.Equal("shield00", PG.GetSelfArmor());
		Assert.Equal("sword00", menu.Find("Equipment/Weapon/Sprite").GetComponent<tk2dSprite>().CurrentSprite.name);
		Harness.Click(menu.Find("Equipment/WeaponUnequip"));
		Harness.Click(menu.Find("Equipment/ArmorUnequip"));
		Assert.Null(PG.GetSelfWeapon());
		Assert.Null(PG.GetSelfArmor());
		Assert.Equal("qmark00", menu.Find("Equipment/Weapon/Sprite").GetComponent<tk2dSprite>().CurrentSprite.name);

		Harness.Click(menu.Find("Item"));
		Harness.Click(Entry(items, "Stone Salts"));
		Harness.Click(train.transform);
		Assert.Equal("You don't have enough money :(", Message());
		Assert.Equal(1, PG.GetStoredItemQuantity("bottle_stone00"));
		Assert.True(train.isEnabled && menu.Find("Item").GetComponent<UIButton>().isEnabled);
		CloseMessage();
		Harness.Click(menu.Find("LevelButton"));
		Assert.Equal("You don't have enough money :(", Message());
		Assert.Equal(2, PG.GetCharacterLevel());
		Assert.Empty(EngineHost.Errors);
	}
	#endregion

	#region The park and the story
	/// <summary>The world map reopened (as after a shop day or a cutscene), then the park's panel: its faces, or a royal visit that starts by itself.</summary>
	internal static Transform OpenPark()
	{
		GuiGlobals.Instance.ShowWorldMap();
		Harness.Frames(1);
		Transform map = Harness.Active<ContainerMapScroll>().transform;
		Harness.Click(map.Find("Panel_Mapscroll/WorldMap/park00"));
		return map.Find("Panel_TownMap/Panel_Chars/CharButtons");
	}

	/// <summary>Waits for the visit: its scene loaded, played, and the world map back.</summary>
	internal static void Visit(string scene)
	{
		Harness.StepUntil(() => Harness.Active<CutsceneController>() != null, "the visit started");
		Assert.Equal(new[] { scene }, EngineHost.LoadedScenes);
		Harness.StepUntil(() => Harness.Active<CutsceneController>() == null, "the visit over", 3000);
		Assert.True(GuiGlobals.Instance.IsOnWorldMap());
		Assert.Null(PG.GetCutsceneCompanionId());
	}

	/// <summary>A new game on the world map with the park open and the warriors' affinity quest done, so their faces show.</summary>
	static void ToParkWithWarriors()
	{
		Harness.ToWorldMap();
		PG.Unlock(Constants.UnlockId.Unlock_Park);
		PG.Unlock(DataGlobals.Instance.GetUnlockIdEnum("warrior_affinity_5"));
	}

	/// <summary>On the weekend a companion's face opens a visit in the Cutscene scene; it ends on the world map with affinity gained.</summary>
	[Fact]
	public void AWeekendParkVisitRaisesAffinityAndReturnsToTheMap()
	{
		ToParkWithWarriors();
		PG.PassDays(5);
		PG.AddAffinityPoints("warrior00", 3);
		Transform faces = OpenPark();
		Assert.Equal(new[] { "warrior00", "warrior01" }, faces.Cast<Transform>().Select(t => t.name));
		Harness.Click(faces.Find("warrior00"));
		Visit("Cutscene");

		Assert.InRange(PG.GetAffinityPoints("warrior00"), 4, 5);
		Assert.True(PG._characterData.popularityPoints >= 2);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// On weekdays the park is closed until the cave is known; then a companion trains for its training cost and levels up,
	/// and a player short of gold is refused.
	/// </summary>
	[Fact]
	public void WeekdayParkTrainingCostsGoldAndLevelsTheCompanion()
	{
		ToParkWithWarriors();
		Harness.Click(OpenPark().Find("warrior01"));
		Assert.Equal("The park is closed, please visit on Saturday or Sunday", Message());
		CloseMessage();

		PG.Unlock(Constants.UnlockId.unlock_cave);
		PG.SubtractGold(PG.GetGold() - 100);
		Harness.Click(OpenPark().Find("warrior01"));
		Answer();
		Assert.Equal("You don't have enough money :(", Message());
		Assert.Equal(100, PG.GetGold());
		PG.AddGold(PG.GetCompanionTrainingCost("warrior01"));
		Harness.Click(OpenPark().Find("warrior01"));
		Answer();
		Visit("Cutscene");

		Assert.Equal(100, PG.GetGold());
		Assert.Equal(2, PG.GetCompanionLevel("warrior01"));
		Assert.Equal("[E68F8F]Greta[-] LEVELED UP!", Message());
	}

	/// <summary>
	/// The king's message (chapter 2), a friend's crystal hint (the cave), the king's ending (the four crystals taken, his
	/// quest finished, Pixel Isle), the queen's message (chapter 3), a friend's crystal hint, the queen's ending in the credits
	/// (ten affinity crystals taken, her quest finished, chapter 4), then the map says the game is finished.
	/// </summary>
	[Fact]
	public void TheKingsAndQueensStoryRunsThroughTheParkToTheCredits()
	{
		ToParkWithWarriors();
		PG.CompleteTutorial("world00");
		PG.AddAffinityPoints("warrior00", 6);
		PG.Unlock(Constants.UnlockId.Unlock_King);
		OpenPark();
		Visit("Cutscene");
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info));
		Assert.Equal(2, PG.GetCurrentChapter());

		Harness.Click(OpenPark().Find("warrior00"));
		Visit("Cutscene");
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_1) && PG.IsQuestUnlocked(Constants.UnlockId.unlock_cave));

		PG.Unlock(Constants.UnlockId.obtain_crystal_4);
		foreach (string crystal in new[] { "earth_crystal00", "fire_crystal00", "wind_crystal00", "water_crystal00" }) PG.AddItemToStorage(crystal, 1);
		OpenPark();
		Visit("Cutscene");
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.finish_kings_quest) && PG.IsQuestUnlocked(Constants.UnlockId.Unlock_Pixel_Isle_Area));
		Assert.Equal(0, PG.GetStoredItemQuantity("earth_crystal00") + PG.GetStoredItemQuantity("water_crystal00"));
		Assert.Equal(9, PG.GetAffinityPoints("king00"));

		PG.Unlock(Constants.UnlockId.Unlock_Queen);
		OpenPark();
		Visit("Cutscene");
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info));
		Assert.Equal(3, PG.GetCurrentChapter());
		Harness.Click(OpenPark().Find("warrior00"));
		Visit("Cutscene");
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info));

		PG.AddItemToStorage("affinity_crystal00", 11);
		OpenPark();
		Visit("Credits");
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest));
		Assert.Equal(1, PG.GetStoredItemQuantity("affinity_crystal00"));
		Assert.Equal(9, PG.GetAffinityPoints("queen00"));
		Assert.Equal(4, PG.GetCurrentChapter());
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.saw_credits));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// A royal visit waits for its story step: with the ten crystals short the queen's ending doesn't start, the park shows its
	/// faces, and the map (a visited town on it) doesn't say the game is finished.
	/// </summary>
	[Fact]
	public void TheQueensEndingWaitsForTenCrystals()
	{
		ToParkWithWarriors();
		foreach (Constants.UnlockId quest in new[] { Constants.UnlockId.Unlock_King, Constants.UnlockId.unlock_crystal_info, Constants.UnlockId.finish_kings_quest,
			Constants.UnlockId.Unlock_Queen, Constants.UnlockId.unlock_spaceship_info, Constants.UnlockId.affinity_crystal_info })
			PG.Unlock(quest);
		PG.AddItemToStorage("affinity_crystal00", 9);
		PG.CompleteTutorial("world00");
		PG.PassDays(5);

		Assert.Equal(2, OpenPark().childCount);
		Harness.Frames(120);
		Assert.DoesNotContain("Credits", EngineHost.LoadedScenes);
		Assert.False(PG.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest));
		Assert.Equal(9, PG.GetStoredItemQuantity("affinity_crystal00"));
		Assert.False(PG.IsQuestUnlocked(Constants.UnlockId.saw_credits));
	}
	#endregion
}
