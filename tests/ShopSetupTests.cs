using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// A storefront bought and named, the shop opened in setup mode, fixtures bought, placed, moved, stored, sold and
/// upgraded, shelves stocked, prices adjusted and the shop decorated, each driven from the first shop (Harness.ToFirstShop)
/// as a player drives it.
/// </summary>
public class ShopSetupTests
{
	#region helpers
	static Transform Overlap { get { return UI("Container_Bottom/ContainerBuildOverlap"); } }
	static WorldController World { get { return Harness.Active<WorldController>(); } }
	static Dictionary<string, int> Buffs { get { return GuiGlobals.Instance.GetCurrentWorldBuffs(); } }

	/// <summary>The bottom menu's Build button, then the tab's entry of this name in the build menu: the fixture in hand, if bought.</summary>
	static ShelfObject Buy(int tab, string name)
	{
		Harness.Click(BottomMenu.Find("Buttons/MenuImageButton0"));
		Transform menu = Harness.Active<ContainerBuildMenu>().transform;
		Harness.Click(menu.Find("TopGrid/CategoryTextButton" + tab));
		Harness.Click(Entry(menu.Find("Panel_BuildScrollview/Table"), name));
		return GuiGlobals.Instance.GetCurrentBuildFixture();
	}

	/// <summary>A drag as NGUI's camera sends it: the fixture pressed, dragged over the cell, released there.</summary>
	static void Drag(ShelfObject shelf, int col, int row)
	{
		GameObject cell = GuiGlobals.Instance.GetGridObject(col, row).gameObject;
		shelf.SendMessage("OnPress", true);
		shelf.SendMessage("OnDragStart");
		cell.SendMessage("OnDragOver", shelf.gameObject);
		shelf.SendMessage("OnDrag", Vector2.zero);
		cell.SendMessage("OnDragOut", shelf.gameObject);
		shelf.SendMessage("OnDragEnd");
		shelf.SendMessage("OnPress", false);
		Harness.Frames(1);
	}

	static ShelfObject Place(ShelfObject shelf, int col, int row)
	{
		Drag(shelf, col, row);
		Harness.Click(Overlap.Find("AcceptButton"));
		return shelf;
	}

	static ShelfObject At(int col, int row) { return GuiGlobals.Instance.GetGridObjectShelf(col, row); }

	/// <summary>A right click on the fixture: its menu (ContainerRightClick).</summary>
	static Transform RightClick(ShelfObject shelf)
	{
		UICamera.Click(shelf.gameObject, -2);
		Harness.Frames(1);
		return Harness.Active<ContainerRightClick>().transform;
	}

	/// <summary>
	/// A left click on one of the fixture's slots. ShelfObject.OnPress finds the slot under the pointer, which the engine's
	/// Input doesn't have, and hands it to GuiGlobals.ShowFurnishMenu: that call is made here with the slot.
	/// </summary>
	static void ClickSlot(ShelfObject shelf, int x, int y)
	{
		PointInt p = new PointInt(x, y);
		GuiGlobals.Instance.ShowFurnishMenu(shelf, shelf.GetShelfItemObject(p), p);
		Harness.Frames(1);
	}
	#endregion

	/// <summary>The first storefront's price is taken, its quest done and the name given stored for the world.</summary>
	[Fact]
	public void BuyingAStorefrontTakesItsPriceAndStoresTheShopsName()
	{
		UnityEngine.Analytics.Analytics.Events.Clear();
		Harness.ToFirstShop();

		Assert.Equal(1000 - 500, PlayerGlobals.Instance.GetGold());
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Purchase_First_Shop));
		Assert.Equal(1, PlayerGlobals.Instance.GetNumberWorlds());
		Assert.Equal("Tester's Tools", PlayerGlobals.Instance.GetWorldName("world00"));
		Assert.Equal("Tester's Tools", World.GetWorldName());
		Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "worldUnlock");
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The storefront's checks: a second storefront (desert00, 5000) with 500 gold left is refused, and nothing changes; bought with the
	/// gold, a shop left without a name is called after the player ("Tester's Shop").
	/// </summary>
	[Fact]
	public void ASecondStorefrontIsRefusedWhenGoldIsShortAndAnUnnamedOneIsThePlayers()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Desert_Area);
		LeaveShop();

		Transform map = Harness.Active<ContainerMapScroll>().transform;
		Harness.Click(map.Find("Panel_Mapscroll/WorldMap/desert00"));
		Assert.Equal("5,000", Label(map, "Panel_TownMap/Purchase/Cost"));
		Harness.Click(map.Find("Panel_TownMap/Purchase"));

		Assert.Equal("You don't have enough money :(", Message());
		Assert.Null(Harness.Active<ContainerInputMessage>());
		Assert.Equal(500, PlayerGlobals.Instance.GetGold());
		Assert.False(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Purchase_Island_Shop));
		Assert.Equal(1, PlayerGlobals.Instance.GetNumberWorlds());
		CloseMessage();

		PlayerGlobals.Instance.AddGold(4500);
		Harness.Click(map.Find("Panel_TownMap/Purchase"));
		Transform input = Harness.Active<ContainerInputMessage>().transform;
		input.Find("Name/Label").GetComponent<UILabel>().text = "";
		Harness.Click(input.Find("BackButton"));
		Harness.StepUntil(() => World != null && GuiGlobals.Instance.IsSetupMode(), "the desert shop open");
		Assert.Equal(0, PlayerGlobals.Instance.GetGold());
		Assert.Equal("Tester's Shop", World.GetWorldName());
		Assert.Equal("Tester's Shop", PlayerGlobals.Instance.GetWorldName("desert00"));
		Assert.Equal(2, PlayerGlobals.Instance.GetNumberWorlds());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The shop reopened from the map (Your Shop) is rebuilt from its record, with the table placed before and the
	/// register, in setup mode under the SETUP banner, the bottom menu's buttons shown as the unlocks allow.
	/// </summary>
	[Fact]
	public void OpeningTheShopRebuildsItInSetupModeWithTheUnlockedButtons()
	{
		Harness.ToFirstShop();
		Place(Buy(0, "Plain Table"), 2, 1);
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Decorate_Shops);
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Training_Grounds);
		LeaveShop();

		Transform map = Harness.Active<ContainerMapScroll>().transform;
		Harness.Click(map.Find("Panel_Mapscroll/WorldMap/world00"));
		Transform yourShop = map.Find("Panel_TownMap/YourShop");
		Assert.True(yourShop.gameObject.activeSelf);
		Assert.False(map.Find("Panel_TownMap/Purchase").gameObject.activeSelf);
		Harness.Click(yourShop);
		Harness.StepUntil(() => GuiGlobals.Instance.IsWorldStarted() && !GuiGlobals.Instance.IsOnWorldMap(), "the shop open");
		Harness.Frames(1);

		Assert.True(GuiGlobals.Instance.IsSetupMode());
		Assert.Equal("Tester's Tools", World.GetWorldName());
		Assert.Equal(6, GuiGlobals.Instance.ReturnShopWidthGridSize());
		Assert.Equal("table00", At(2, 1).GetNonUniqueId());
		Assert.Equal("table00", At(3, 1).GetNonUniqueId());
		Assert.Equal("register00", At(0, 2).GetNonUniqueId());
		Assert.Equal(2, GuiGlobals.Instance.GetCurrentWorldShelves().Count);
		Transform top = UI("Container_Top/PanelTopMenu");
		Assert.True(top.Find("SetupPhase").gameObject.activeSelf);
		Assert.False(top.Find("SellPhase").gameObject.activeSelf);
		bool[] shown = Enumerable.Range(0, 9).Select(i => BottomMenu.Find("Buttons/MenuImageButton" + i).gameObject.activeSelf).ToArray();
		Assert.Equal(new[] { true, false, true, false, false, true, false, false, false }, shown);
		Assert.Equal(400, PlayerGlobals.Instance.GetGold());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The build menu's tabs list what may be bought here; a fixture bought is paid for, dragged onto free cells,
	/// accepted, and its skill joins the world's buffs.
	/// </summary>
	[Fact]
	public void BuyingAFixtureTakesItsPricePlacesItAndAppliesItsSkill()
	{
		Harness.ToFirstShop();
		Harness.Click(BottomMenu.Find("Buttons/MenuImageButton0"));
		Transform menu = Harness.Active<ContainerBuildMenu>().transform;
		Transform list = menu.Find("Panel_BuildScrollview/Table");
		Assert.Equal(new[] { "Plain Table", "Tall Shelf" }, Names(list));
		Harness.Click(menu.Find("TopGrid/CategoryTextButton1"));
		Assert.Equal(new[] { "Potted Plant", "Arms Banner" }, Names(list));
		Harness.Click(menu.Find("TopGrid/CategoryTextButton2"));
		Assert.Equal(new[] { "Town Stand" }, Names(list));
		Harness.Click(menu.Find("TopGrid/CategoryTextButton0"));
		Harness.Click(Entry(list, "Tall Shelf"));

		Assert.Equal(250, PlayerGlobals.Instance.GetGold());
		Assert.True(GuiGlobals.Instance.IsBuildOverlapOpen());
		ShelfObject shelf = Place(GuiGlobals.Instance.GetCurrentBuildFixture(), 3, 0);
		Assert.False(GuiGlobals.Instance.IsBuildOverlapOpen());
		Assert.Equal(new[] { 3, 0 }, new[] { shelf.GetLocationX(), shelf.GetLocationY() });
		Assert.Same(shelf, At(4, 1));
		Assert.Null(At(0, 0));
		Assert.Equal(1, Buffs["shelf_price_boost"]);
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Built_First_Shelf));

		Place(Buy(1, "Arms Banner"), 0, 0);
		Assert.Equal(100, PlayerGlobals.Instance.GetGold());
		Assert.Equal("banner00", At(0, 0).GetNonUniqueId());
		Assert.Equal(1, Buffs["warrior_rate"]);
		Assert.Equal(3, GuiGlobals.Instance.GetCurrentWorldShelves().Count);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The fixtures' checks: a fixture dropped on another can't be accepted and its cancel refunds it in full; one dragged to a row
	/// it may not stand on snaps back; one that costs more than the gold left isn't bought.
	/// </summary>
	[Fact]
	public void FixturesGoOnlyOnFreeAllowedCellsAndCancelRefundsThem()
	{
		Harness.ToFirstShop();
		ShelfObject first = Buy(0, "Plain Table");
		Harness.Click(Overlap.Find("AcceptButton"));
		Assert.Equal(400, PlayerGlobals.Instance.GetGold());

		ShelfObject second = Buy(0, "Plain Table");
		Assert.Equal(300, PlayerGlobals.Instance.GetGold());
		Harness.Click(Overlap.Find("AcceptButton"));
		Assert.Equal("Unable to place item. Try a different location.", Message());
		Assert.True(GuiGlobals.Instance.IsBuildOverlapOpen());
		Harness.Click(Overlap.Find("CancelButton"));
		Assert.Equal(400, PlayerGlobals.Instance.GetGold());
		Assert.True(second == null);
		Assert.Same(first, At(0, 0));
		Assert.Single(GuiGlobals.Instance.GetCurrentWorldShelves(), s => s.GetNonUniqueId() == "table00");

		ShelfObject plant = Buy(1, "Potted Plant");
		Drag(plant, 5, 4);
		Assert.Equal(new[] { 0, 0 }, new[] { plant.GetLocationX(), plant.GetLocationY() });
		Place(plant, 5, 2);
		Assert.Same(plant, At(5, 2));
		Assert.Equal(320, PlayerGlobals.Instance.GetGold());

		Place(Buy(0, "Tall Shelf"), 2, 3);
		Assert.Null(Buy(0, "Plain Table"));
		Assert.Equal("You don't have enough money :(", Message());
		Assert.Equal(70, PlayerGlobals.Instance.GetGold());
		Assert.Equal(4, GuiGlobals.Instance.GetCurrentWorldShelves().Count);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>Five tables bought complete the buy_shelf_5 quest, which lists the Long Table.</summary>
	[Fact]
	public void FiveTablesBoughtUnlockTheLongTable()
	{
		Harness.ToFirstShop();
		int[][] cells = { new[] { 0, 0 }, new[] { 2, 0 }, new[] { 4, 0 }, new[] { 2, 1 }, new[] { 4, 1 } };
		foreach (int[] c in cells)
		{
			Assert.False(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Buy_5_Shelves));
			Place(Buy(0, "Plain Table"), c[0], c[1]);
		}
		Assert.Equal(0, PlayerGlobals.Instance.GetGold());
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Buy_5_Shelves));
		Harness.Click(BottomMenu.Find("Buttons/MenuImageButton0"));
		Assert.Equal(new[] { "Plain Table", "Tall Shelf", "Long Table" }, Names(Harness.Active<ContainerBuildMenu>().transform.Find("Panel_BuildScrollview/Table")));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The right-click menu: Move drags a placed fixture elsewhere (its skill kept), Store puts it in storage
	/// (skill removed), the build menu's storage list places it again free of charge (skill back), Sell gives half its
	/// price back.
	/// </summary>
	[Fact]
	public void PlacedFixturesAreMovedStoredPlacedFromStorageAndSold()
	{
		Harness.ToFirstShop();
		ShelfObject shelf = Place(Buy(0, "Tall Shelf"), 3, 0);
		Assert.Equal(250, PlayerGlobals.Instance.GetGold());

		Harness.Click(RightClick(shelf).Find("Grid/Move"));
		Assert.Equal(Constants.MenuButton.Edit, GuiGlobals.Instance.GetMode());
		Assert.Equal("STORE", Label(Overlap, "CancelButton/Label"));
		Place(shelf, 0, 3);
		Assert.Same(shelf, At(1, 4));
		Assert.Null(At(3, 0));
		Assert.Equal(1, Buffs["shelf_price_boost"]);
		Assert.Equal(1, PlayerGlobals.Instance._fixturesBought["shelf"]);

		Harness.Click(RightClick(shelf).Find("Grid/Store"));
		Assert.True(shelf == null);
		Assert.Null(At(0, 3));
		Assert.Equal(0, Buffs["shelf_price_boost"]);
		ShelfStruct stored = Assert.Single(PlayerGlobals.Instance.GetShelvesInStorage());
		Assert.Equal("table01", stored.shelfId);

		Harness.Click(BottomMenu.Find("Buttons/MenuImageButton0"));
		Transform menu = Harness.Active<ContainerBuildMenu>().transform;
		Harness.Click(menu.Find("SwitchButton"));
		Transform list = menu.Find("Panel_BuildScrollview/Table");
		Assert.Equal(new[] { "Tall Shelf" }, Names(list));
		Assert.Equal("Lv. 1", Label(list.GetChild(0), "Cost"));
		Harness.Click(list.GetChild(0));
		shelf = Place(GuiGlobals.Instance.GetCurrentBuildFixture(), 2, 2);
		Assert.Same(shelf, At(3, 3));
		Assert.Empty(PlayerGlobals.Instance.GetShelvesInStorage());
		Assert.Equal(1, Buffs["shelf_price_boost"]);
		Assert.Equal(250, PlayerGlobals.Instance.GetGold());

		Harness.Click(RightClick(shelf).Find("Grid/Sell"));
		Transform confirm = Harness.Active<ContainerSimpleOptionMessage>().transform;
		Assert.Equal("Sell [B8FFC1]Tall Shelf[-] for [ff0000]125G[-]?", Label(confirm, "Label"));
		Harness.Click(confirm.Find("OkButton"));
		Assert.Equal(375, PlayerGlobals.Instance.GetGold());
		Assert.True(shelf == null);
		Assert.Null(At(2, 2));
		Assert.Equal(0, Buffs["shelf_price_boost"]);
		Assert.Single(GuiGlobals.Instance.GetCurrentWorldShelves());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The edit overlay: a fixture holding an item can't be stored (the overlay says why), an empty one can; its
	/// Sell button gives half the price back.
	/// </summary>
	[Fact]
	public void TheEditOverlayStoresOnlyEmptyFixturesAndSellsForHalf()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.AddItemToStorage("sword00", 1);
		ShelfObject table = Place(Buy(0, "Plain Table"), 0, 0);
		ShelfObject plant = Place(Buy(1, "Potted Plant"), 4, 0);
		ClickSlot(table, 0, 1);
		Harness.Click(Entry(ItemList, "Iron Sword"));
		Assert.Equal(320, PlayerGlobals.Instance.GetGold());

		Harness.Click(RightClick(table).Find("Grid/Move"));
		Harness.Click(table.transform);
		Harness.Click(Overlap.Find("CancelButton"));
		Assert.Equal("Fixture should be empty", Message());
		Assert.Same(table, At(0, 0));
		Assert.Empty(PlayerGlobals.Instance.GetShelvesInStorage());

		Harness.Click(plant.transform);
		Harness.Click(Overlap.Find("DestroyButton"));
		Transform confirm = Harness.Active<ContainerSimpleOptionMessage>().transform;
		Assert.Equal("Sell [B8FFC1]Potted Plant[-] for [ff0000]40G[-]?", Label(confirm, "Label"));
		Harness.Click(confirm.Find("OkButton"));
		Assert.Equal(360, PlayerGlobals.Instance.GetGold());
		Assert.True(plant == null);
		Assert.Equal(0, Buffs["weapon_aura"]);
		Assert.False(GuiGlobals.Instance.IsBuildOverlapOpen());

		ClickSlot(table, 0, 1);
		Harness.Click(Harness.Active<ContainerFurnishMenu>().transform.Find("RemoveButton"));
		Harness.Click(RightClick(table).Find("Grid/Move"));
		Harness.Click(table.transform);
		Harness.Click(Overlap.Find("CancelButton"));
		Assert.True(table == null);
		Assert.Equal("table00", Assert.Single(PlayerGlobals.Instance.GetShelvesInStorage()).shelfId);
		Assert.Equal(1, PlayerGlobals.Instance.GetStoredItemQuantity("sword00"));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The right-click menu's Upgrade shows the next upgrade's price; paying it raises the level and applies the
	/// upgrade's skill; a price above the gold left is refused; at the last level the button is off.
	/// </summary>
	[Fact]
	public void UpgradingAFixtureTakesTheNextUpgradesPriceAndAppliesItsSkill()
	{
		Harness.ToFirstShop();
		ShelfObject table = Place(Buy(0, "Plain Table"), 0, 0);
		Harness.Click(RightClick(table).Find("Grid/Upgrade"));
		Transform upgrade = UI("Container_Center/Container_Upgrade");
		Assert.True(upgrade.gameObject.activeSelf);
		UILabel level = upgrade.Find("Level/Label").GetComponent<UILabel>();
		UILabel cost = upgrade.Find("OkButton/Cost").GetComponent<UILabel>();
		Assert.Equal("Plain Table", Label(upgrade, "Name"));
		Assert.Equal("Lv 0", level.text);
		Assert.Equal("Cost: 150", cost.text);

		Harness.Click(upgrade.Find("OkButton"));
		Assert.Equal(400 - 150, PlayerGlobals.Instance.GetGold());
		Assert.Equal(2, table.GetLevel());
		Assert.Equal(1, Buffs["upgrade_price"]);
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Upgrade_Table));
		Assert.Equal("Lv 1", level.text);
		Assert.Equal("Cost: 300", cost.text);

		Harness.Click(upgrade.Find("OkButton"));
		Assert.Equal("You don't have enough money :(", Message());
		Assert.Equal(250, PlayerGlobals.Instance.GetGold());
		Assert.Equal(2, table.GetLevel());

		PlayerGlobals.Instance.AddGold(50);
		Harness.Click(upgrade.Find("OkButton"));
		Assert.Equal(0, PlayerGlobals.Instance.GetGold());
		Assert.Equal(3, table.GetLevel());
		Assert.Equal(1, Buffs["upgrade_flat"]);
		Assert.Equal("Max Upgrade Reached", Label(upgrade, "OkButton/Label"));
		PlayerGlobals.Instance.AddGold(500);
		Harness.Click(upgrade.Find("OkButton"));
		Assert.Equal(3, table.GetLevel());
		Assert.Equal(500, PlayerGlobals.Instance.GetGold());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// An empty slot opens the item list and the item chosen moves from storage to the display (the first one
	/// completes place_item and shows Finish); a filled slot opens the furnish window, whose item replaces it (the old one
	/// back to storage) and whose Remove empties it; the right-click menu's stock and empty fill and clear the shelf.
	/// </summary>
	[Fact]
	public void StockingAShelfMovesItemsBetweenStorageAndTheDisplay()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.AddItemToStorage("sword00", 2);
		PlayerGlobals.Instance.AddItemToStorage("boots00", 1);
		ShelfObject shelf = Place(Buy(0, "Tall Shelf"), 0, 0);
		Assert.False(BottomMenu.Find("FinishButton").gameObject.activeSelf);

		ClickSlot(shelf, 0, 1);
		Assert.Equal(new[] { "Iron Sword", "Leather Boots" }, Names(ItemList).OrderBy(n => n));
		Harness.Click(Entry(ItemList, "Iron Sword"));
		Assert.Equal("sword00", shelf.GetItemId(new PointInt(0, 1)));
		Assert.Equal(1, PlayerGlobals.Instance.GetStoredItemQuantity("sword00"));
		Assert.Equal(1, PlayerGlobals.Instance.GetDisplayItemQuantity());
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Place_Item));
		Assert.True(BottomMenu.Find("FinishButton").gameObject.activeSelf);

		ClickSlot(shelf, 0, 1);
		Transform furnish = Harness.Active<ContainerFurnishMenu>().transform;
		Assert.Equal("[FFCF34]Iron Sword[-]\nCurrent Price: [99ffff]66[-]G", Label(furnish, "Item/Label"));
		Harness.Click(furnish.Find("Item"));
		Harness.Click(Entry(ItemList, "Leather Boots"));
		Assert.Equal("boots00", shelf.GetItemId(new PointInt(0, 1)));
		Assert.Equal(2, PlayerGlobals.Instance.GetStoredItemQuantity("sword00"));
		Assert.Equal(0, PlayerGlobals.Instance.GetStoredItemQuantity("boots00"));

		ClickSlot(shelf, 0, 1);
		Harness.Click(Harness.Active<ContainerFurnishMenu>().transform.Find("RemoveButton"));
		Assert.Null(shelf.GetItemId(new PointInt(0, 1)));
		Assert.Equal(1, PlayerGlobals.Instance.GetStoredItemQuantity("boots00"));
		Assert.Equal(0, PlayerGlobals.Instance.GetDisplayItemQuantity());

		RightClick(shelf).GetComponent<ContainerRightClick>().OnStockWeaponClick();
		Assert.Equal(2, shelf.GetNumberItems());
		Assert.Equal(0, PlayerGlobals.Instance.GetStoredItemQuantity("sword00"));
		RightClick(shelf).GetComponent<ContainerRightClick>().OnStockArmorClick();
		Assert.Equal(3, shelf.GetNumberItems());
		Assert.Equal(3, PlayerGlobals.Instance.GetDisplayItemQuantity());
		RightClick(shelf).GetComponent<ContainerRightClick>().OnEmptyClick();
		Assert.Equal(0, shelf.GetNumberItems());
		Assert.Equal(2, PlayerGlobals.Instance.GetStoredItemQuantity("sword00"));
		Assert.Equal(1, PlayerGlobals.Instance.GetStoredItemQuantity("boots00"));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The furnish window's Adjust lowers and raises an item's price percent in steps of half a percent, up to
	/// GetMaxPercentSellRate (the "careful" warning there), and the price follows; OK asks whether every displayed item
	/// takes the percent: Yes sets them all, No this one only.
	/// </summary>
	[Fact]
	public void AdjustingAPriceMovesItsPercentWithinTheMaximumAndThePriceFollows()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.AddItemToStorage("sword00", 1);
		PlayerGlobals.Instance.AddItemToStorage("dagger00", 1);
		ShelfObject shelf = Place(Buy(0, "Tall Shelf"), 0, 0);
		ClickSlot(shelf, 0, 1);
		Harness.Click(Entry(ItemList, "Iron Sword"));
		ClickSlot(shelf, 1, 1);
		Harness.Click(Entry(ItemList, "Short Knife"));
		ShelfItemObject sword = shelf.GetShelfItemObject(new PointInt(0, 1));
		ShelfItemObject dagger = shelf.GetShelfItemObject(new PointInt(1, 1));

		ClickSlot(shelf, 0, 1);
		Transform furnish = Harness.Active<ContainerFurnishMenu>().transform;
		Harness.Click(furnish.Find("AdjustButton"));
		Transform popup = furnish.Find("PopupAdjust");
		Assert.True(popup.gameObject.activeSelf);
		Assert.StartsWith("Here you can adjust the price of an item.", Message());
		UILabel percent = popup.Find("Labels/LabelPercent").GetComponent<UILabel>();
		UILabel current = popup.Find("Labels/LabelCurrent").GetComponent<UILabel>();
		GameObject careful = popup.Find("Labels/Careful").gameObject;
		Assert.Equal("60", Label(popup, "Labels/LabelOriginal"));
		Assert.Equal(new[] { "100%", "66" }, new[] { percent.text, current.text });
		Assert.True(careful.activeSelf);

		for (int i = 0; i < 4; i++) Harness.Click(popup.Find("Buttons/DecreaseButton"));
		Assert.Equal(new[] { "98%", "65" }, new[] { percent.text, current.text });
		Assert.False(careful.activeSelf);
		for (int i = 0; i < 10; i++) Harness.Click(popup.Find("Buttons/IncreaseButton"));
		Assert.Equal(new[] { "100%", "66" }, new[] { percent.text, current.text });
		Assert.True(careful.activeSelf);
		for (int i = 0; i < 10; i++) Harness.Click(popup.Find("Buttons/DecreaseButton"));
		Assert.Equal(new[] { "95%", "63" }, new[] { percent.text, current.text });

		Harness.Click(popup.Find("OkButton"));
		Transform ask = Harness.Active<ContainerSimpleOptionMessage>().transform;
		Assert.Equal("Do this for all items in the shop?", Label(ask, "Label"));
		Harness.Click(ask.Find("OkButton"));
		Assert.False(popup.gameObject.activeSelf);
		Assert.Null(Harness.Active<ContainerFurnishMenu>());
		Assert.Equal(63, sword.GetCurrentPrice(false));
		Assert.Equal(38 + 4, dagger.GetCurrentPrice(false));

		ClickSlot(shelf, 0, 1);
		Harness.Click(furnish.Find("AdjustButton"));
		Harness.Click(popup.Find("ResetButton"));
		Assert.Equal("100%", percent.text);
		Harness.Click(popup.Find("OkButton"));
		Answer("BackButton");
		Assert.Equal(1f, sword.GetPercent());
		Assert.Equal(0.95f, dagger.GetPercent(), 3);
		Assert.Equal(66, sword.GetCurrentPrice(false));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The furnish window's discount popup, which nothing in the code opens (a window under the furnish menu like the adjust popup): its
	/// steps are a whole percent, and OK closes it at once, for this item only.
	/// </summary>
	[Fact]
	public void TheDiscountPopupStepsByAPercentAndClosesOnOk()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.AddItemToStorage("sword00", 1);
		ShelfObject shelf = Place(Buy(0, "Plain Table"), 0, 0);
		ClickSlot(shelf, 0, 1);
		Harness.Click(Entry(ItemList, "Iron Sword"));
		ShelfItemObject sword = shelf.GetShelfItemObject(new PointInt(0, 1));

		ClickSlot(shelf, 0, 1);
		Transform furnish = Harness.Active<ContainerFurnishMenu>().transform;
		ContainerPopupDiscount popup = furnish.Find("PopupDiscount").GetComponent<ContainerPopupDiscount>();
		Harness.Frames(1); // its Start hides it, as at the scene's start
		popup.Open(sword);
		for (int i = 0; i < 3; i++) Harness.Click(popup.transform.Find("Buttons/DecreaseButton"));
		Assert.Equal("97%", Label(popup.transform, "Labels/LabelPercent"));
		Assert.Equal("58", Label(popup.transform, "Labels/LabelCurrent"));
		Harness.Click(popup.transform.Find("OkButton"));
		Assert.False(popup.gameObject.activeSelf);
		Assert.Null(Harness.Active<ContainerSimpleOptionMessage>());
		Assert.Equal(58, sword.GetCurrentPrice(false));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The Decorate button (once decorating is unlocked) opens the owned decorations of a category; the one chosen
	/// changes the shop's style, swaps the old one's global skills for its own, and is saved in the world's record.
	/// </summary>
	[Fact]
	public void DecoratingChangesTheShopsStyleAndGlobalSkillsAndIsSaved()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Decorate_Shops);
		PlayerGlobals.Instance.AddDecoration("roof3");
		PlayerGlobals.Instance.AddDecoration("carpet00");
		GuiGlobals.Instance.RefreshBottomPanel();
		Transform decorate = BottomMenu.Find("Buttons/MenuImageButton5");
		Assert.True(decorate.gameObject.activeSelf);

		Harness.Click(decorate);
		Transform menu = Harness.Active<ContainerDecorateMenu>().transform;
		Transform grid = menu.Find("Panel_DecorateScrollview/Grid");
		Assert.Equal(new[] { "Plain Roof", "Red Roof" }, Names(grid));
		Harness.Click(Entry(grid, "Red Roof"));
		Assert.Null(Harness.Active<ContainerDecorateMenu>());
		Assert.Equal("roof3", GuiGlobals.Instance.GetCurrentStyle().Roof);
		Assert.Equal(1, PlayerGlobals.Instance.GetGlobalSkillEffects()["shelf_price_boost"]);
		Assert.Equal("roof3", PlayerGlobals.Instance.GetAllTheWorlds()[0].Roof);
		Harness.Click(decorate);
		Harness.Click(Entry(grid, "Red Roof"));
		Assert.Equal(1, PlayerGlobals.Instance.GetGlobalSkillEffects()["shelf_price_boost"]);

		Harness.Click(decorate);
		Assert.Equal("[000000]Carpet[-]", Label(menu, "Table/Carpet/Label"));
		Harness.Click(menu.Find("Table/Carpet"));
		Assert.Equal(new[] { "Striped Rug" }, Names(grid));
		Harness.Click(Entry(grid, "Striped Rug"));
		Assert.Equal("carpet00", PlayerGlobals.Instance.GetAllTheWorlds()[0].Carpet);

		Harness.Click(decorate);
		Harness.Click(menu.Find("Table/Roof"));
		Harness.Click(Entry(grid, "Plain Roof"));
		Assert.Equal("roof2", PlayerGlobals.Instance.GetAllTheWorlds()[0].Roof);
		Assert.False(PlayerGlobals.Instance.GetGlobalSkillEffects().ContainsKey("shelf_price_boost"));
		Assert.Equal("carpet00", GuiGlobals.Instance.GetCurrentStyle().Carpet);
		// The first carpet has no carpet before it: UpdateDecoration looks the old one up by null, which DataGlobals logs.
		Assert.Equal(new[] { "Decoration id  does not exist" }, EngineHost.Errors);
	}
}
