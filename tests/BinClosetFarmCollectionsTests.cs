using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>The bulk bin, the closet, the neighbour shops, the farm, collections, the inventory and the weekly missions.</summary>
public class BinClosetFarmCollectionsTests
{
	/// <summary>The ids of a list's entries, as their objects are named.</summary>
	static string[] Ids(Transform list) { return list.Cast<Transform>().Select(t => t.name).ToArray(); }

	/// <summary>
	/// A shop in setup, built with these unlocks (the finish button's among them) and these items in storage (id, count, ...),
	/// tutorial messages off as the settings set them.
	/// </summary>
	static void ToShop(Constants.UnlockId[] unlocks, params object[] stock)
	{
		Harness.ToFirstShop(onMap: () =>
		{
			PG.Unlock(Constants.UnlockId.Place_Item);
			foreach (Constants.UnlockId id in unlocks) PG.Unlock(id);
			for (int i = 0; i < stock.Length; i += 2) PG.AddItemToStorage((string)stock[i], (int)stock[i + 1]);
			GuiGlobals.Instance.ToggleTutorial(false);
		});
	}

	static void ToShop(params Constants.UnlockId[] unlocks) { ToShop(unlocks, new object[0]); }

	static Transform Bin { get { return GameObject.Find("/World/ShopInstance(Clone)/BulkBin").transform; } }

	/// <summary>The bin's menu, opened with a click on the shop's bin.</summary>
	static Transform BinMenu()
	{
		Harness.Click(Bin);
		Assert.NotNull(Harness.Active<ContainerBulkBinMenu>());
		return Harness.Active<ContainerBulkBinMenu>().transform;
	}

	#region The bulk bin

	/// <summary>The bin's menu moves stock from storage by quantity and sets its price; plebians buy from it at that price.</summary>
	[Fact]
	public void BulkBinTakesStockFromStorageAndPlebiansBuyItAtItsPercent()
	{
		ToShop();
		PG.AddItemToStorage("sword00", 12);
		PG.AddItemToStorage("ring00", 3);
		PG.AddItemToStorage("walnut00", 3);
		Harness.Click(BinMenu().Find("Grid/Add"));
		ContainerBulkBinInventory inv = Harness.Active<ContainerBulkBinInventory>();
		Transform storage = inv.transform.Find("Panel_SelectItemScrollview/Table");
		Transform qty = inv.transform.Find("PopupQty");
		Assert.Equal(new[] { "sword00", "ring00" }, Ids(storage));

		Harness.Click(storage.Find("ring00"));
		for (int i = 0; i < 4; i++) Harness.Click(qty.Find("Buttons/IncreaseButton"));
		Assert.Equal("3", Label(qty, "Label"));
		Harness.Click(qty.Find("Buttons/DecreaseButton"));
		Harness.Click(qty.Find("BackButton"));
		Harness.Click(storage.Find("sword00"));
		Harness.Click(qty.Find("MaxButton"));
		Assert.Equal("12", Label(qty, "Label"));
		Harness.Click(qty.Find("BackButton"));
		Assert.Equal(2, PG.GetBulkBinItemQuantity("ring00"));
		Assert.Equal(1, PG.GetStoredItemQuantity("ring00"));
		Assert.Equal(12, PG.GetBulkBinItemQuantity("sword00"));
		Assert.Equal(0, PG.GetStoredItemQuantity("sword00"));
		Assert.Equal(new[] { "ring00", "sword00" }, Ids(inv.transform.Find("Panel_SelectItemScrollview_Bin/Table")));
		Harness.Click(inv.transform.Find("BackButton"));

		Harness.Click(BinMenu().Find("Grid/Adjust"));
		Transform adjust = inv.transform.Find("PopupAdjust");
		Assert.True(inv.gameObject.activeSelf && adjust.gameObject.activeSelf);
		Assert.Equal("50%", Label(adjust, "Label"));
		Harness.Click(adjust.Find("Buttons/IncreaseButton"));
		Harness.Click(adjust.Find("Buttons/IncreaseButton"));
		Assert.Equal("60%", Label(adjust, "Label"));
		Assert.Equal(0.6f, PG.GetBinSellPercent(), 3);
		Harness.Click(adjust.Find("BackButton"));
		Harness.Click(inv.transform.Find("BackButton"));

		DataGlobals.Instance.ForceAddToKeyList("plebian00", 10);
		DataGlobals.Instance.ForceAddToKeyList("plebian01", 10);
		OpenForTheDay();
		Dictionary<string, int> before = new Dictionary<string, int>(PG.GetBulkBinItems());
		int sold = PG.GetTotalNumberSold();
		Harness.StepUntil(() => PG.GetBulkBinItemsTotalCount() < 14, "a plebian buying from the bin", 3600);
		string id = before.Keys.Single(k => PG.GetBulkBinItemQuantity(k) < before[k]);
		int n = before[id] - PG.GetBulkBinItemQuantity(id);
		EquipmentData item = DataGlobals.Instance.GetEquipmentById(id);
		SessionItemStruct sale = PG.GetSessionResults().Single(s => s.Name == item.name + " x" + n);
		Assert.Equal(Mathf.RoundToInt(n * item.GetCost() * 0.6f), sale.SoldPrice);
		Assert.Equal(sold + n, PG.GetTotalNumberSold());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The bin's rules: ingredients and seeds are listed only with its ingredient toggle on (saved); the arrows move every
	/// listed item; Empty, confirmed, returns the bin to storage; its price stays within 5% and 100%; Hide turns it off.
	/// </summary>
	[Fact]
	public void BulkBinListsByItsToggleMovesAllAndEmptiesWithinItsPriceBounds()
	{
		ToShop(new[] { Constants.UnlockId.Unlock_Bulk_Bin }, "sword00", 2, "walnut00", 3, "seeds00", 1, "fire_crystal00", 1);
		Harness.Click(BinMenu().Find("Grid/Add"));
		Transform inv = Harness.Active<ContainerBulkBinInventory>().transform;
		Transform storage = inv.Find("Panel_SelectItemScrollview/Table");
		Assert.Equal(new[] { "sword00" }, Ids(storage));
		Harness.Click(inv.Find("ToBinArrow"));
		Assert.Equal(2, PG.GetBulkBinItemQuantity("sword00"));
		Assert.Equal(3, PG.GetStoredItemQuantity("walnut00"));
		Assert.Equal(1, PG.GetStoredItemQuantity("fire_crystal00"));

		Harness.Click(inv.Find("IngredientToggle"));
		Assert.Equal(1, PlayerPrefs.GetInt("IngredientToggleBin"));
		Assert.Equal(new[] { "walnut00", "seeds00" }, Ids(storage));
		Harness.Click(inv.Find("ToBinArrow"));
		Assert.Equal(6, PG.GetBulkBinItemsTotalCount());
		Harness.Click(inv.Find("ToStorageArrow"));
		Assert.True(PG.IsBulkBinEmpty());
		Assert.Equal(2, PG.GetStoredItemQuantity("sword00"));
		Harness.Click(inv.Find("ToBinArrow"));

		Transform menu = BinMenu();
		Harness.Click(menu.Find("Grid/Empty"));
		Answer();
		Assert.True(PG.IsBulkBinEmpty());
		Assert.Equal(3, PG.GetStoredItemQuantity("walnut00"));

		Harness.Click(BinMenu().Find("Grid/Adjust"));
		Transform adjust = inv.Find("PopupAdjust");
		for (int i = 0; i < 12; i++) Harness.Click(adjust.Find("Buttons/DecreaseButton"));
		Assert.Equal("5%", Label(adjust, "Label"));
		for (int i = 0; i < 25; i++) Harness.Click(adjust.Find("Buttons/IncreaseButton"));
		Assert.Equal("100%", Label(adjust, "Label"));
		Harness.Click(adjust.Find("BackButton"));

		Harness.Click(menu.Find("Grid/Hide"));
		Assert.False(PG.IsBulkBinOn());
		Assert.Equal("Show Bin", Label(menu, "Grid/Hide/Label"));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The bin's menu opens only in setup; nobles (who shop in desert00) passing a shop whose bin is on and stocked are disgusted by it.</summary>
	[Fact]
	public void NoblesAreDisgustedByAStockedBin()
	{
		ToShop(new[] { Constants.UnlockId.Unlock_Desert_Area, Constants.UnlockId.Unlock_Noble_F }, "sword00", 5);
		LeaveShop();
		PG.AddGold(5000);
		Transform map = Harness.Active<ContainerMapScroll>().transform;
		Harness.Click(map.Find("Panel_Mapscroll/WorldMap/desert00"));
		Harness.Click(map.Find("Panel_TownMap/Purchase"));
		Transform input = Harness.Active<ContainerInputMessage>().transform;
		input.Find("Name/Label").GetComponent<UILabel>().text = "Dune Goods";
		Harness.Click(input.Find("BackButton"));
		Harness.StepUntil(() => Harness.Active<WorldController>() != null && GuiGlobals.Instance.IsSetupMode(), "the desert shop open");
		Harness.Frames(1);
		PG.AddBinItems("sword00", 5);
		DataGlobals.Instance.ForceAddToKeyList("noble01", 20);
		OpenForTheDay();
		Harness.Click(Bin);
		Assert.Null(Harness.Active<ContainerBulkBinMenu>());

		Transform characters = GameObject.Find("/World/Characters").transform;
		Harness.StepUntil(() => characters.Cast<Transform>().Any(c => c.name == "noble01"
			&& c.Find("TextBg/TextMesh").GetComponent<tk2dTextMesh>().text == "Good heavens is that a bargain bin?! Ew!"), "a noble disgusted", 3600);
		Assert.Equal(5, PG.GetBulkBinItemsTotalCount());
		Assert.Empty(EngineHost.Errors);
	}

	#endregion

	#region The closet

	/// <summary>
	/// The trunk lists the outfits owned and puts one on (an outfit that hides the hair hides it); the boutique's mirror
	/// tries on the outfits not owned and sells a hair makeover, refused while gold is short.
	/// </summary>
	[Fact]
	public void ClosetWearsOwnedOutfitsAndTheMirrorSellsAMakeover()
	{
		ToShop(Constants.UnlockId.unlock_restaurant, Constants.UnlockId.unlock_boutique, Constants.UnlockId.open_restaurant,
			Constants.UnlockId.open_boutique);
		PG.AddOutfit("outfit_pirate00");
		PG.AddOutfit("outfit_hood00");
		Assert.True(BottomMenu.Find("Buttons/MenuImageButton8").gameObject.activeSelf);
		Harness.Click(BottomMenu.Find("Buttons/MenuImageButton8"));
		Transform closet = Harness.Active<ContainerClosetMenu>().transform;
		Transform grid = closet.Find("Scrollpane/Grid");
		Assert.Equal(new[] { "Self_Clothing_U_00", "outfit_pirate00", "outfit_hood00" }, Ids(grid));
		Harness.Click(grid.Find("outfit_pirate00"));
		Assert.Equal("Self_Clothing_Pirate_M", PG.GetSelfClothing());
		Assert.Equal("Self_Clothing_Pirate_M", GameObject.Find("/World/SelfGraphic/Clothing").GetComponent<tk2dSprite>().CurrentSprite.name);
		Harness.Click(grid.Find("outfit_hood00"));
		Assert.Equal("Self_Clothing_Hood_00", PG.GetSelfClothing());
		Assert.Equal(0, PG.GetSelfHairColor().a);
		Harness.Click(closet.Find("BackButton"));

		Harness.Click(GameObject.Find("/World/boutique00/Fixtures/Boutique/Mirror").transform);
		Assert.True(GuiGlobals.Instance.IsPaused());
		closet = Harness.Active<ContainerClosetMenu>().transform;
		grid = closet.Find("Scrollpane/Grid");
		Assert.Equal(new[] { "outfit_noble00", "outfit_knight00" }, Ids(grid));
		Harness.Click(grid.Find("outfit_knight00"));
		Assert.Equal("Self_Clothing_Knight_M", closet.Find("GraphicCharacter/Clothing").GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("Self_Clothing_Hood_00", PG.GetSelfClothing());

		string hair = PG.GetSelfHair();
		string colour = PG.GetSelfHairColorString();
		Transform buttons = closet.Find("Panel/Buttons");
		Harness.Click(buttons.Find("HairNextArrow"));
		Harness.Click(buttons.Find("HColorNextArrow"));
		Harness.Click(buttons.Find("MakeoverButton"));
		Answer();
		Assert.Equal("You don't have enough money :(", Message());
		Assert.Equal(hair, PG.GetSelfHair());
		CloseMessage();

		PG.AddGold(50000);
		long gold = PG.GetGold();
		Harness.Click(buttons.Find("MakeoverButton"));
		Answer();
		Assert.Equal(gold - 50000, PG.GetGold());
		Assert.NotEqual(hair, PG.GetSelfHair());
		Assert.NotEqual(colour, PG.GetSelfHairColorString());
		Assert.Empty(EngineHost.Errors);
	}

	#endregion

	#region The neighbour shops

	static readonly string[] Slots = { "table1/item1", "table1/item2", "table2/item1", "table2/item2" };

	/// <summary>A neighbour shop's ware once its tables have restocked one (restocks are random: the next days too).</summary>
	static Transform RestockedWare(string shop)
	{
		Transform tables = GameObject.Find("/World/" + shop).transform;
		for (int day = 0; day < 5 && !Slots.Any(t => tables.Find(t).gameObject.activeSelf); day++)
		{
			Harness.StepUntil(() => Slots.Any(t => tables.Find(t).gameObject.activeSelf) || Harness.Active<ContainerDayEnd>() != null, "a restock or the day's end", 3900);
			if (Harness.Active<ContainerDayEnd>() == null) break;
			Harness.Click(Harness.Active<ContainerDayEnd>().transform.Find("RestartButton"));
			OpenForTheDay();
		}
		return Slots.Select(t => tables.Find(t)).First(t => t.gameObject.activeSelf);
	}

	/// <summary>
	/// The restaurant's grand opening on the selling day opens it and pauses the shop until its announcement's back button
	/// closes it (customers come again); its tables restock; a ware bought costs ten times its price and goes to storage, and one refused while gold is short.
	/// </summary>
	[Fact]
	public void RestaurantOpensOnTheSellingDayAndSellsItsRestockedWares()
	{
		ToShop(Constants.UnlockId.unlock_restaurant);
		OtherShopObject restaurant = GameObject.Find("/World/restaurant00").GetComponent<OtherShopObject>();
		Assert.True(restaurant.IsClosed());
		OpenForTheDay();
		ContainerMessageOverlay overlay = Harness.Active<ContainerMessageOverlay>();
		Assert.StartsWith("Cool beans! A [f7ec1f]restaurant[-] has opened", Label(overlay.transform, "Label"));
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.open_restaurant));
		Assert.False(restaurant.IsClosed());
		Assert.True(GuiGlobals.Instance.IsPaused());
		Harness.Click(overlay.transform.Find("BackButton"));
		Assert.False(GuiGlobals.Instance.IsPaused());
		Transform characters = GameObject.Find("/World/Characters").transform;
		Harness.StepUntil(() => characters.childCount > 0, "a customer coming");

		Transform ware = RestockedWare("restaurant00/Fixtures/Restaurant");
		long gold = PG.GetGold();
		PG.SubtractGold(gold);
		Harness.Click(ware);
		Answer();
		Assert.Equal("You don't have enough money :(", Message());
		Assert.True(ware.gameObject.activeSelf);
		Assert.Empty(PG.GetStoredItems());
		CloseMessage();

		PG.AddGold((int)gold);
		Harness.Click(ware);
		Assert.True(GuiGlobals.Instance.IsPaused());
		Answer();
		string bought = PG.GetStoredItems().Single();
		Assert.Equal(1, PG.GetStoredItemQuantity(bought));
		Assert.Equal(gold - Mathf.RoundToInt(DataGlobals.Instance.GetEquipmentById(bought).GetCost() * 10f), PG.GetGold());
		Assert.False(ware.gameObject.activeSelf);
		Assert.False(GuiGlobals.Instance.IsPaused());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>With the restaurant open, the boutique opens on the next selling day; an outfit bought there is owned.</summary>
	[Fact]
	public void BoutiqueOpensAfterTheRestaurantAndSellsOutfits()
	{
		ToShop(Constants.UnlockId.unlock_restaurant, Constants.UnlockId.unlock_boutique, Constants.UnlockId.open_restaurant);
		PG.CompleteTutorial("open_restaurant");
		PG.AddGold(2000);
		OpenForTheDay();
		ContainerMessageOverlay overlay = Harness.Active<ContainerMessageOverlay>();
		Assert.StartsWith("Fancy! A [f7ec1f]boutique[-] has opened", Label(overlay.transform, "Label"));
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.open_boutique));
		Harness.Click(overlay.transform.Find("BackButton"));
		Assert.False(GuiGlobals.Instance.IsPaused());

		Transform ware = RestockedWare("boutique00/Fixtures/Boutique");
		Harness.Click(ware);
		string prompt = Label(Harness.Active<ContainerSimpleOptionMessage>().transform, "Label");
		string outfit = DataGlobals.Instance.GetAllTheOutfits().First(o => prompt.Contains("[B8FFC1]" + DataGlobals.Instance.GetDecorationData(o).name + "[-]"));
		long gold = PG.GetGold();
		Answer();
		Assert.Equal(gold - DataGlobals.Instance.GetDecorationData(outfit).GetCost(), PG.GetGold());
		Assert.True(PG.DoesOutfitExist(outfit));
		Assert.Empty(EngineHost.Errors);
	}

	#endregion

	#region The farm

	static string Crops() { return string.Join(";", GuiGlobals.Instance.GetCurrentWorldCrops().Select(c => c.Index + ":" + c.SeedId + ":" + c.State)); }

	/// <summary>The selling day sold to its end, and the day's report's next-day button.</summary>
	static void NextDay()
	{
		Harness.StepUntil(() => Harness.Active<ContainerDayEnd>() != null, "the day's end", 3900);
		Harness.Click(Harness.Active<ContainerDayEnd>().transform.Find("RestartButton"));
	}

	/// <summary>
	/// With a seed obtained the farm opens; a plot clicked on the selling day offers the seeds in storage, plants the one
	/// picked, is watered with the next click; two seeds watered every day grow over their days, each ended with the day's
	/// report's next-day button (which dries the plots for the next day), stay ripe through a day left unharvested, are
	/// harvested into storage, and the shop is left at once, while the next day's transition runs, without an error.
	/// </summary>
	[Fact]
	public void FarmGrowsWateredSeedsIntoAHarvest()
	{
		ToShop(new[] { Constants.UnlockId.unlock_restaurant, Constants.UnlockId.open_restaurant }, "seeds00", 2, "seeds03", 1, "sword00", 1);
		Transform farm = GameObject.Find("/World/farm00/Fixtures/Farm").transform;
		Assert.False(farm.parent.parent.GetComponent<OtherShopObject>().IsClosed());
		OpenForTheDay();
		Harness.Click(farm.Find("Crop2"));
		Assert.Equal(new[] { "Herb Seeds", "Nut Seeds" }, Names(ItemList));
		Harness.Click(ItemList.GetChild(0));
		Assert.Null(Harness.Active<ContainerSelectItemMenu>());
		Assert.Equal(1, PG.GetStoredItemQuantity("seeds00"));
		Assert.Equal("2:seeds00:Seed", Crops());
		Harness.Click(farm.Find("Crop1"));
		Harness.Click(ItemList.GetChild(0));
		Assert.Equal("1:seeds00:Seed;2:seeds00:Seed", Crops());

		Harness.Click(farm.Find("Crop1"));
		Harness.Click(farm.Find("Crop2"));
		Assert.Equal("1:seeds00:Watered;2:seeds00:Watered", Crops());
		NextDay();
		Assert.Equal("1:seeds00:Watered;2:seeds00:Watered", Crops());
		Assert.False(farm.Find("Crop1/Water").gameObject.activeSelf);
		Harness.Frames(60);
		OpenForTheDay();
		Harness.Click(farm.Find("Crop1"));
		Harness.Click(farm.Find("Crop2"));
		NextDay();
		Assert.Equal("1:seeds00:Harvestable;2:seeds00:Harvestable", Crops());
		Harness.Frames(60);
		OpenForTheDay();
		NextDay();
		Assert.Equal("1:seeds00:Harvestable;2:seeds00:Harvestable", Crops());
		Harness.Click(farm.Find("Crop1"));
		Harness.Click(farm.Find("Crop2"));
		Assert.Equal("", Crops());
		Assert.InRange(PG.GetStoredItemQuantity("herb00"), 2, 6);
		LeaveShop();
		Harness.Frames(60);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The farm's rules: it stays closed (a message, no picker) until a seed has been obtained; a plot left dry wilts, and
	/// its weed is cleared with a click; the planted plots are what the world saves.
	/// </summary>
	[Fact]
	public void FarmOpensWithTheFirstSeedAndADryPlotWilts()
	{
		ToShop(Constants.UnlockId.unlock_restaurant, Constants.UnlockId.open_restaurant);
		Transform farm = GameObject.Find("/World/farm00/Fixtures/Farm").transform;
		Harness.Click(farm.Find("Crop0"));
		Assert.Equal("This seems to be unavailable at the moment...", Message());
		Assert.Null(Harness.Active<ContainerSelectItemMenu>());
		CloseMessage();

		PG.AddItemToStorage("seeds06", 2);
		LeaveShop();
		ReopenShop();
		OpenForTheDay();
		farm = GameObject.Find("/World/farm00/Fixtures/Farm").transform;
		Harness.Click(farm.Find("Crop0"));
		Harness.Click(ItemList.GetChild(0));
		Harness.Click(farm.Find("Crop3"));
		Harness.Click(ItemList.GetChild(0));
		Harness.Click(farm.Find("Crop3"));
		Assert.Equal("0:seeds06:Seed;3:seeds06:Watered", Crops());
		PG.PassDays(1);
		Assert.Equal("0:seeds06:Wilted;3:seeds06:Watered", Crops());
		Harness.Click(farm.Find("Crop0"));
		Assert.Equal("3:seeds06:Watered", Crops());
		Assert.Empty(EngineHost.Errors);
	}

	#endregion

	#region Collections

	static Transform Pane { get { return Harness.Active<ContainerCollectionsPane>().transform; } }
	static Transform Entries { get { return Pane.Find("Panel_CollectionScrollview/Grid"); } }

	/// <summary>The collections row's button (during the selling day), then its page's entries.</summary>
	static string[] OpenCollection(Constants.CollectionButton page)
	{
		Harness.Click(BottomMenu.Find("Buttons_Collections/CollectionsButton" + (int)page));
		return Names(Entries);
	}

	/// <summary>
	/// Each collections page lists its entries from the data and the player's state: the first six quests not yet
	/// done, the dungeons seen, the boosts on show with the shop's scores, the villagers sold to, the recipes and the pets
	/// owned (a pet click does nothing outside a dungeon's preparation).
	/// </summary>
	[Fact]
	public void CollectionsPagesListTheirEntriesFromThePlayersState()
	{
		ToShop(Constants.UnlockId.Sell_1_Item, Constants.UnlockId.Blacksmith_Crafting);
		OpenForTheDay();
		Harness.Click(BottomMenu.Find("ButtonsMenu/ButtonSwitch"));
		string[] quests = OpenCollection(Constants.CollectionButton.Quests);
		Assert.Equal(6, quests.Length);
		Assert.Equal("Sold 5", quests[0]);
		Assert.Equal("Reward: Currency", Label(Entries.GetChild(1), "Label"));
		Harness.Click(Pane.Find("BackButton"));
		PG.AddItemSold("sword00", Constants.HeroClass.Warrior, 5, 5);
		PG.CompleteTutorial("Normal");
		PG.AddGlobalSkill("weapon_aura");
		PG.AddGlobalSkill("weapon_aura");
		PG.AddRecipe("gun_walnut00_recipe");
		PG.AddPet("pet00");
		PG.AddPet("pet01");
		Assert.True(BottomMenu.Find("Buttons_Collections/CollectionsButton5").gameObject.activeSelf);

		Assert.DoesNotContain("Sold 5", OpenCollection(Constants.CollectionButton.Quests));
		Assert.Equal(new[] { "Starter Dungeon" }, OpenCollection(Constants.CollectionButton.Dungeons));
		Assert.Equal("Cost to Enter: [ffffff]0[-]", Label(Entries.GetChild(0), "Label"));
		Assert.Equal(new[] { "Weapon Glow" }, OpenCollection(Constants.CollectionButton.Boosts));
		Assert.Equal("Stacked x2", Label(Entries.GetChild(0), "Label"));
		Assert.Equal("Tester's Tools", Label(Pane, "ShopInfo/Name"));
		string[] villagers = OpenCollection(Constants.CollectionButton.Villagers);
		Assert.Equal(2, villagers.Length);
		Assert.All(Entries.Cast<Transform>(), t => Assert.Equal("[86ACBF]5 total sold to all Warriors[-]", Label(t, "Label")));
		Assert.Equal(new[] { "[86ACBF]" + DataGlobals.Instance.GetRecipeData("gun_walnut00_recipe").name + "[-]" }, OpenCollection(Constants.CollectionButton.Recipes));
		Assert.Equal(new[] { "Whiskers", "Biscuit" }, OpenCollection(Constants.CollectionButton.Pets));
		Harness.Click(Entries.GetChild(0));
		Assert.NotNull(Harness.Active<ContainerCollectionsPane>());
		Assert.False(PG.IsPetActive("pet00"));
		Assert.Empty(EngineHost.Errors);
	}

	#endregion

	#region The inventory

	/// <summary>
	/// The salvage button shows the stored items, view only (no remove or adjust); ingredients appear with the
	/// ingredient toggle (saved), key items can't be picked; the backpack shows the same list on the world map.
	/// </summary>
	[Fact]
	public void InventoryListsTheStoredItems()
	{
		ToShop();
		PG.AddItemToStorage("sword00", 2);
		PG.AddItemToStorage("ring00", 1);
		PG.AddItemToStorage("walnut00", 4);
		PG.AddItemToStorage("affinity_crystal00", 1);
		Assert.True(BottomMenu.Find("Buttons/MenuImageButton7").gameObject.activeSelf);
		Harness.Click(BottomMenu.Find("Buttons/MenuImageButton7"));
		Transform inv = Harness.Active<ContainerSelectItemMenu>().transform;
		Assert.Equal(new[] { "Iron Sword", "Copper Ring", "Affinity Crystal" }, Names(ItemList));
		Assert.False(inv.Find("RemoveButton").gameObject.activeSelf);
		Assert.False(inv.Find("AdjustButton").gameObject.activeSelf);
		Assert.False(ItemList.GetChild(2).GetComponent<ButtonObjectSellableItem>().enabled);
		Harness.Click(inv.Find("IngredientToggle"));
		Assert.Equal(1, PlayerPrefs.GetInt("IngredientToggle"));
		Assert.Equal(new[] { "Iron Sword", "Copper Ring", "Walnut", "Affinity Crystal" }, Names(ItemList));
		Harness.Click(inv.Find("BackButton"));

		LeaveShop();
		PG.RemoveItemFromStorage("sword00", 2);
		Harness.Active<OverlayController>().OpenBackpack();
		Harness.Frames(1);
		Assert.NotNull(Harness.Active<ContainerSelectItemMenu>());
		Assert.Equal(new[] { "Copper Ring", "Walnut", "Affinity Crystal" }, Names(ItemList));
		Assert.Empty(EngineHost.Errors);
	}

	#endregion

	#region Weekly affinity missions

	/// <summary>A shop a week on, a Monday, with affinity crystals known: its selling day ends and the day's report offers the missions.</summary>
	static ContainerMissionOptionMessage ToMondaysMissionOffer()
	{
		ToShop(Constants.UnlockId.affinity_crystal_info);
		PG.PassDays(7);
		OpenForTheDay();
		Harness.StepUntil(() => Harness.Active<ContainerDayEnd>() != null, "the day's end", 3900);
		Harness.Click(Harness.Active<ContainerDayEnd>().transform.Find("RestartButton"));
		return Harness.Active<ContainerMissionOptionMessage>();
	}

	/// <summary>
	/// On Monday two missions are offered and the first chosen; its target shows in the top panel; sales made that week
	/// meet it, and on Friday its challenge gives an affinity crystal and ends the mission.
	/// </summary>
	[Fact]
	public void AMondayMissionMetByFridayGivesAnAffinityCrystal()
	{
		ContainerMissionOptionMessage offer = ToMondaysMissionOffer();
		Assert.Contains("Deadline: [B8FFC1]Jan 12", Label(offer.transform, "Label"));
		string first = Label(offer.transform, "OkButton/Desc");
		Assert.NotEqual(first, Label(offer.transform, "BackButton/Desc"));
		Harness.Click(offer.transform.Find("OkButton"));
		Assert.Null(Harness.Active<ContainerMissionOptionMessage>());
		MissionData mission = DataGlobals.Instance.GetMissionById(PG.GetAffinityEventKey());
		Assert.Equal(first, mission.GetUpdatedDesc());
		UILabel owed = Harness.Active<PanelTopMenu>().transform.Find("Info/Labels/Owed").GetComponent<UILabel>();
		Assert.Equal(string.Format("[B8FFC1]0/{0}[-]\nMISSION", mission.GetCost()), owed.text);

		PG.AddItemSold("sword00", Constants.HeroClass.Warrior, 30, 30);
		PG.AddItemSold("staff00", Constants.HeroClass.Mage, 30, 30);
		PG.PassDays(2);
		Assert.Equal(0, PG.GetStoredItemQuantity("affinity_crystal00"));
		PG.PassDays(1);
		Assert.True(PG.IsItFriday());
		Assert.Equal(1, PG.GetStoredItemQuantity("affinity_crystal00"));
		Assert.Null(PG.GetAffinityEventKey());
		Assert.Equal("", owed.text);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The mission's rules: a week short of its target fails on Friday (no crystal, the mission ends).</summary>
	[Fact]
	public void AMissionShortOfItsTargetFailsOnFriday()
	{
		ContainerMissionOptionMessage offer = ToMondaysMissionOffer();
		Harness.Click(offer.transform.Find("BackButton"));
		string key = PG.GetAffinityEventKey();
		Assert.NotNull(key);
		PG.AddItemSold("sword00", Constants.HeroClass.Warrior, 2, 2);
		PG.PassDays(3);
		Assert.Equal(0, PG.GetStoredItemQuantity("affinity_crystal00"));
		Assert.Null(PG.GetAffinityEventKey());
		Assert.DoesNotContain(DataGlobals.Instance.GetCalendarEvents(), e => e.GetId() == key);
		Assert.Empty(EngineHost.Errors);
	}

	#endregion
}
