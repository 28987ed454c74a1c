using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>The day's end, expansion, managers, the loan, the calendar, contests, endings and badges.</summary>
public class DayEndLoanCalendarTests
{
	#region driving the shop day
	private static string ReportText(Transform report) { return Label(report, "Panel_DayEndScrollview/Text"); }

	/// <summary>A day sold and its report's next-day button: the shop stands in setup on the next day.</summary>
	private static void NextDay() { Harness.Click(SellAndEndDay().Find("RestartButton")); }

	private static void ToMap(string what, int frames = 600)
	{
		Harness.StepUntil(() => GuiGlobals.Instance.IsOnWorldMap() && !GuiGlobals.Instance.IsWorldStarted(), what, frames);
	}

	private static void Seconds(float s) { Harness.Frames(Mathf.CeilToInt(s * 60)); }

	private static GameTimeObject Today() { return PlayerGlobals.Instance.GetGameTime(); }

	private static WorldDataObject Storefront(string worldId, string name, string manager, params string[] items)
	{
		ShelfStruct shelf = new ShelfStruct { shelfId = "table00", shelfLevel = 1, isMovable = true, durability = 1f,
			shelfItems = new List<ShelfItemStruct>(), shelfBoosts = new List<BoostStruct>() };
		foreach (string item in items)
			shelf.shelfItems.Add(new ShelfItemStruct { itemId = item, percentCost = 1f, shelfBoosts = new List<BoostStruct>() });
		WorldDataObject world = new WorldDataObject { worldId = worldId, displayName = name, worldLevel = 1, manager = manager,
			listShelves = new List<ShelfStruct> { shelf }, listCrops = new List<CropStruct>() };
		PlayerGlobals.Instance.GetAllTheWorlds().Add(world);
		return world;
	}
	#endregion

	/// <summary>The day's report lists the sales, the debt and the next payment; its next day is one day on, in setup, saved.</summary>
	[Fact]
	public void TheDaysReportShowsTheSalesAndItsCloseStartsTheNextDay()
	{
		string dir = Harness.ToFirstShop();
		string autosave = Path.Combine(dir, "Data", "SaveData", "_SaveFile_0");
		StartSelling();
		PlayerGlobals.Instance.AddSessionItem("Bronze Sword", 120);
		PlayerGlobals.Instance.AddSessionItem("Wooden Shield", 80);
		Harness.Click(BottomMenu.Find("WorldMapButton"));
		Answer();
		Transform report = Harness.Active<ContainerDayEnd>().transform;

		string text = ReportText(report);
		Assert.Contains("[ffcc66]Bronze Sword[-] sold for [86ACBF]120[-]", text);
		Assert.Contains("[ffcc66]Wooden Shield[-] sold for [86ACBF]80[-]", text);
		Assert.Contains("Today's Earnings: [B7FFC1]200[-]", text);
		Assert.Contains("Remaining Debt: [ffcc66]100,000[-]", text);
		Assert.Contains("next payment of [ffcc33]100[-]G", text);
		Assert.False(report.Find("ExpandButton").gameObject.activeSelf);
		Assert.Equal(0, Today().Day);
		Assert.False(File.Exists(autosave));

		Harness.Click(report.Find("RestartButton"));
		Assert.Equal(1, Today().Day);
		Assert.True(GuiGlobals.Instance.IsWorldStarted() && GuiGlobals.Instance.IsSetupMode());
		Assert.Empty(PlayerGlobals.Instance.GetSessionResults());
		Assert.True(File.Exists(autosave));
		Assert.Null(Harness.Active<ContainerDayEnd>());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The day clock runs while the shop sells and, at the day's length, opens the day's report once.</summary>
	[Fact]
	public void TheDayClockRunningOutOpensTheReport()
	{
		Harness.ToFirstShop();
		GuiGlobals.Instance.ToggleTutorial(false);
		StartSelling();
		Assert.False(GuiGlobals.Instance.IsPaused());
		Seconds(PlayerGlobals.Instance.GetDayLengthInSeconds() / 2);
		Assert.Null(Harness.Active<ContainerDayEnd>());
		Assert.InRange(GuiGlobals.Instance.GetDaytimePercent(), 0.45f, 0.55f);

		Harness.StepUntil(() => Harness.Active<ContainerDayEnd>() != null, "the day's report", 1900);
		Assert.Equal(1f, GuiGlobals.Instance.GetDaytimePercent());
		Assert.True(GuiGlobals.Instance.IsSetupMode());
		Harness.Click(Harness.Active<ContainerDayEnd>().transform.Find("RestartButton"));
		Seconds(2);
		Assert.Equal(1, Today().Day);
		Assert.Equal(0f, GuiGlobals.Instance.GetDaytimePercent());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// A day passes once a shop day: the report's back button leaves for the map one day on (leaving closes the report
	/// again), and leaving a shop still in setup, before any selling, passes none.
	/// </summary>
	[Fact]
	public void LeavingTheShopPassesOneDayAfterSellingAndNoneBefore()
	{
		Harness.ToFirstShop();
		Harness.Click(SellAndEndDay().Find("BackButton"));
		ToMap("the map");
		Assert.Equal(1, Today().Day);

		ReopenShop();
		LeaveShop();
		Assert.Equal(1, Today().Day);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Managed storefronts sell from their shelves into the day's gold, their managers' skills add, and characters who
	/// like the player are offered as managers before the next day (the report's back button plays their visit).
	/// </summary>
	[Fact]
	public void ManagedShopsAddTheirProfitAndNewManagersAreOffered()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Manage_Shops);
		WorldDataObject desert = Storefront("desert00", "Dune Goods", "warrior00", "sword00", "sword00", "sword00", "sword00", "sword00", "sword00");
		WorldDataObject isle = Storefront("isle00", "Isle Wares", "warrior01", "shield00", "shield00", "shield00", "shield00", "shield00");
		List<string> liked = new List<string> { "mage00", "archer01" };
		PlayerGlobals.Instance.AddUnlockedClasses(liked);
		foreach (string id in liked) PlayerGlobals.Instance.AddAffinityPoints(id, 3);
		long gold = PlayerGlobals.Instance.GetGold();

		Transform report = SellAndEndDay();
		int sold = 11 - desert.listShelves[0].shelfItems.Count - isle.listShelves[0].shelfItems.Count;
		string profit = Label(report, "Profit/Amount");
		Assert.True(sold > 0);
		Assert.StartsWith(string.Format("[B8FFC1]{0:n0} G[-]", PlayerGlobals.Instance.GetGold() - gold), profit);
		Assert.True(PlayerGlobals.Instance.GetGold() > gold);
		Harness.Click(report.Find("Profit/ButtonOther"));
		Assert.Contains("Dune Goods", ReportText(report));
		Assert.Contains("Managed by", ReportText(report));
		int shown = 0; // the shops' earnings and Brom's tip (Tip Jar): the gold added
		foreach (Match m in Regex.Matches(ReportText(report), @"(?:Earnings: \[B8FFC1\]|additional \[FFD035\])([\d,]+)"))
			shown += int.Parse(m.Groups[1].Value.Replace(",", ""));
		Assert.Contains("additional", ReportText(report));
		Assert.Equal(PlayerGlobals.Instance.GetGold() - gold, shown);
		Assert.False(report.Find("RestartButton").gameObject.activeSelf);

		Harness.Click(report.Find("BackButton"));
		Assert.Equal(Constants.MenuButton.Contest, GuiGlobals.Instance.GetMode());
		Assert.All(liked, id => Assert.True(PlayerGlobals.Instance.IsManagerUnlocked(id)));
		Harness.StepUntil(() => Message() != null, "the new managers' message", 900);
		Assert.Contains("New managers now available", Message());
		CloseMessage();
		ToMap("the map");
		Assert.Equal(1, Today().Day);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>A shop past level 2 before the restaurant: the report keeps the player from the next day, and its back button brings the blacksmith who sets up the restaurant.</summary>
	[Fact]
	public void AShopPastLevelTwoBringsTheBlacksmithsRestaurant()
	{
		Harness.ToFirstShop();
		GuiGlobals.Instance.SetWorldLevel(3);
		Transform report = SellAndEndDay();
		Assert.False(report.Find("RestartButton").gameObject.activeSelf);
		Assert.False(report.Find("ExpandButton").gameObject.activeSelf);

		Harness.Click(report.Find("BackButton"));
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_restaurant));
		ToMap("the map after the blacksmith's visit", 900);
		Assert.Equal(1, Today().Day);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The expansion is refused while short of gold, then taken: the price paid, the shop a level larger, two more days on, the map.</summary>
	[Fact]
	public void ExpandingTheShopTakesItsPriceRaisesItsLevelAndPassesDays()
	{
		Harness.ToFirstShop();
		int width = GuiGlobals.Instance.ReturnShopWidthGridSize();
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Sell_10_Items);
		Transform report = SellAndEndDay();
		Transform expand = report.Find("ExpandButton");
		Assert.True(expand.gameObject.activeSelf);
		Assert.Equal("Cost: 1,000", Label(expand, "Cost/Label"));

		Harness.Click(expand);
		Assert.Equal("You don't have enough money :(", Message());
		Assert.Equal(500, PlayerGlobals.Instance.GetGold());
		CloseMessage();

		PlayerGlobals.Instance.AddGold(1500);
		Harness.Click(expand);
		Answer();
		Assert.Equal(1000, PlayerGlobals.Instance.GetGold());
		ToMap("the map after the works");
		Assert.Equal(2, PlayerGlobals.Instance.GetAllTheWorlds()[0].worldLevel);
		Assert.Equal(3, Today().Day);
		ReopenShop();
		Assert.Equal(2, GuiGlobals.Instance.GetCurrentWorldLevel());
		Assert.True(GuiGlobals.Instance.ReturnShopWidthGridSize() > width);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>No expansion whose days would run into a payment: the button reads Payment Due and is off.</summary>
	[Fact]
	public void NoExpansionRunsIntoAPayment()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Sell_10_Items);
		Today().Day = 4;
		Transform expand = SellAndEndDay().Find("ExpandButton");
		Assert.Equal("Payment Due", Label(expand, "Cost/Label"));
		Assert.False(expand.GetComponent<UIButton>().isEnabled);
	}

	/// <summary>The Manage window sets a manager per other storefront from those free, says when none is free, and clears one.</summary>
	[Fact]
	public void TheManageWindowSetsAndClearsAManagerPerShop()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Manage_Shops);
		WorldDataObject desert = Storefront("desert00", "Dune Goods", null);
		WorldDataObject isle = Storefront("isle00", "Isle Wares", null);
		PlayerGlobals.Instance.AddManager("warrior00");
		GuiGlobals.Instance.RefreshBottomPanel();
		Harness.Click(BottomMenu.Find("Buttons/MenuImageButton" + (int)Constants.MenuButton.Manage));
		Transform window = Harness.Active<ContainerSelectManager>().transform;
		Transform stores = window.Find("Panel/Grid"), faces = window.Find("PanelMen/Grid");
		Assert.Equal(2, stores.childCount);

		Harness.Click(stores.Find("desert00"));
		Harness.Click(faces.GetChild(0));
		Harness.Click(window.Find("Info/SelectButton"));
		Assert.Equal("warrior00", desert.manager);
		Assert.Equal("Unselect Manager", Label(window, "Info/SelectButton/Label"));

		Harness.Click(stores.Find("isle00"));
		Assert.Equal(0, faces.childCount);
		Assert.True(window.Find("Note").gameObject.activeSelf);

		PlayerGlobals.Instance.AddManager("mage01");
		Harness.Click(stores.Find("isle00"));
		Assert.Equal(1, faces.childCount);
		Harness.Click(faces.GetChild(0));
		Harness.Click(window.Find("Info/SelectButton"));
		Assert.Equal("mage01", isle.manager);

		Harness.Click(stores.Find("desert00"));
		Harness.Click(window.Find("Info/SelectButton"));
		Assert.Null(desert.manager);
		Assert.Equal("mage01", isle.manager);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The week's end takes the payment and shows it; the last payment announces the loan paid off.</summary>
	[Fact]
	public void TheWeeksPaymentIsTakenAndTheLastOneIsAnnounced()
	{
		Harness.ToFirstShop();
		for (int i = 0; i < 6; i++) NextDay();
		Assert.Equal(6, Today().Day);
		Assert.Equal(400, PlayerGlobals.Instance.GetGold());
		Assert.Equal(99900, PlayerGlobals.Instance.GetOwedAmount());
		Assert.Contains("This week's payment is DONE!", ReportText(SellAndEndDay()));
		Harness.Click(Harness.Active<ContainerDayEnd>().transform.Find("RestartButton"));

		PlayerGlobals.Instance.AddGold(99650);
		PlayerGlobals.Instance.PayLoan(99650);
		Today().Day = 12;
		NextDay();
		Assert.Equal(0, PlayerGlobals.Instance.GetOwedAmount());
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Pay_Off_Student_Loan));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>Easy mode halves the payments the calendar and the report show.</summary>
	[Fact]
	public void EasyModeHalvesThePayments()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.SetGameMode(Constants.GameMode.Easy);
		Assert.Contains("next payment of [ffcc33]50[-]G", ReportText(SellAndEndDay()));
		Harness.Click(Harness.Active<ContainerDayEnd>().transform.Find("RestartButton"));
		GuiGlobals.Instance.GetOverlayScript().OpenStats();
		Assert.Contains("next payment of [ffcc33]50[-]G", Label(GuiGlobals.Instance.GetOverlayScript().transform, "Container_Status/Stats/Reminder"));
	}

	/// <summary>
	/// The calendar (after its tip) shows the month's days with the payments' icons and notes, the next month and
	/// back, and pauses the game while open; the day before a payment, tomorrow's event is that payment; the stats page
	/// shows the player and the loan.
	/// </summary>
	[Fact]
	public void TheCalendarAndStatsShowTheMonthAndThePlayerWhilePaused()
	{
		Harness.ToWorldMap();
		Harness.Click(Harness.Active<ContainerLessSimpleMessage>().transform.Find("BackButton"));
		Seconds(0.1f);
		OverlayController overlay = GuiGlobals.Instance.GetOverlayScript();
		overlay.OpenStatus();
		Transform status = overlay.transform.Find("Container_Status"), calendar = status.Find("Calendar");
		Transform table = calendar.Find("Table");
		FieldInfo note = typeof(ButtonCalendarDate).GetField("_note", BindingFlags.NonPublic | BindingFlags.Instance);

		Assert.Equal(0f, Time.timeScale);
		Assert.True(GuiGlobals.Instance.IsPaused());
		Assert.Equal("[ffba00]Jan[-] - Year [ffba00]1[-]", Label(calendar, "Label"));
		Assert.Equal(28, table.childCount);
		Assert.False(table.GetChild(0).Find("Sprite").gameObject.activeSelf);
		Assert.Equal("cash_00", table.GetChild(6).Find("Sprite").GetComponent<UISprite>().spriteName);
		Assert.Equal("Payment of 100 due today", note.GetValue(table.GetChild(6).GetComponent<ButtonCalendarDate>()));
		Assert.Equal("", note.GetValue(table.GetChild(7).GetComponent<ButtonCalendarDate>()));
		Assert.Equal("Payment of 250 due today", note.GetValue(table.GetChild(13).GetComponent<ButtonCalendarDate>()));
		Assert.Equal(Color.yellow, table.GetChild(0).Find("Label").GetComponent<UILabel>().color);
		Assert.False(calendar.Find("PrevArrow").GetComponent<UIButton>().isEnabled);
		Today().Day = 5;
		Assert.Same(GuiGlobals.Instance.GetThisDaysEvent(0, 6), GuiGlobals.Instance.GetTomorrowsEvent());
		Assert.NotNull(GuiGlobals.Instance.GetTomorrowsEvent());
		Today().Day = 0;

		Harness.Click(calendar.Find("NextArrow"));
		Assert.Equal("[ffba00]Feb[-] - Year [ffba00]1[-]", Label(calendar, "Label"));
		Assert.Equal("Payment of " + DataGlobals.Instance.GetLoanCurve()[4] + " due today", note.GetValue(table.GetChild(6).GetComponent<ButtonCalendarDate>()));
		Assert.False(calendar.Find("NextArrow").GetComponent<UIButton>().isEnabled);
		Harness.Click(calendar.Find("PrevArrow"));
		Assert.Equal("[ffba00]Jan[-] - Year [ffba00]1[-]", Label(calendar, "Label"));

		Harness.Click(status.Find("BackButton"));
		Assert.Equal(1f, Time.timeScale);
		overlay.OpenStats();
		Transform stats = status.Find("Stats");
		Assert.True(stats.gameObject.activeSelf && !calendar.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Tester", Label(stats, "Name"));
		Assert.Equal("[ffcc33]1,000[-]G", Label(stats, "Money"));
		Assert.Equal("100,000", Label(stats, "Chapter1/Debt"));
		Assert.Equal("0", Label(stats, "Chapter1/Paid"));
		Assert.Contains("next payment of [ffcc33]100[-]G", Label(stats, "Reminder"));

		overlay.OpenSettings();
		Assert.False(status.gameObject.activeSelf);
		Assert.True(overlay.transform.Find("Container_Settings").gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		overlay.OpenBackpack();
		Assert.False(overlay.transform.Find("Container_Settings").gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.NotNull(Harness.Active<ContainerSelectItemMenu>());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>Runs a contest day from the day before it: the report's back button, the map's choice of storefront, the judging.</summary>
	private static string Contest(int year, int month, int day, string world)
	{
		Today().Year = year; Today().Month = month; Today().Day = day;
		Harness.Click(SellAndEndDay().Find("BackButton"));
		Harness.StepUntil(() => Harness.Active<ContainerSelectWorld>() != null, "the contest's choice of storefront");
		Harness.Click(Harness.Active<ContainerSelectWorld>().transform.Find("WorldSelect_Scrollview/Grid/" + world));
		Harness.StepUntil(() => Message() != null, "the judges' message", 1500);
		string text = Message();
		CloseMessage();
		ToMap("the map after the contest");
		ReopenShop();
		return text;
	}

	/// <summary>On a contest day the map offers the named storefronts; a shop that makes the score wins the prize fixture the first time and 2,000 gold after; a low score wins nothing.</summary>
	[Fact]
	public void DecorationContestsJudgeTheChosenShop()
	{
		Harness.ToFirstShop();
		Storefront("desert00", "Dune Goods", null);
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Decoration_Event);

		Today().Month = 4; Today().Day = 12;
		Harness.Click(SellAndEndDay().Find("BackButton"));
		Harness.StepUntil(() => Harness.Active<ContainerSelectWorld>() != null, "the contest's choice of storefront");
		Transform grid = Harness.Active<ContainerSelectWorld>().transform.Find("WorldSelect_Scrollview/Grid");
		Assert.Equal("Tester's Tools - Starter Town", Label(grid, "world00/Label"));
		Assert.True(grid.Find("desert00").gameObject.activeSelf);
		Assert.False(grid.Find("isle00").gameObject.activeSelf);
		Harness.Click(Harness.Active<ContainerSelectWorld>().transform.Find("BackButton"));
		Assert.Null(Harness.Active<ContainerSelectWorld>());
		ReopenShop();

		Assert.Contains("a Medal Painting!", Contest(0, 4, 12, "world00"));
		Assert.Equal(14, Today().Day);
		Assert.Contains(PlayerGlobals.Instance.GetShelvesInStorage(), s => s.shelfId == "medalpainting00");
		long gold = PlayerGlobals.Instance.GetGold();

		Assert.Contains("You received 2,000 Gold!", Contest(1, 4, 12, "world00"));
		Assert.Equal(gold + 2000, PlayerGlobals.Instance.GetGold());
		Assert.Single(PlayerGlobals.Instance.GetShelvesInStorage(), s => s.shelfId == "medalpainting00");

		Assert.Contains("Sorry, you didn't make the score", Contest(1, 2, 27, "world00"));
		Assert.Equal(gold + 2000, PlayerGlobals.Instance.GetGold());
		Assert.Equal(new[] { 3, 1 }, new[] { Today().Month, Today().Day });
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// A review day's end plays the review, scores a badge and keeps it; keep playing returns to the map; a later
	/// review's main-menu choice (the ending's entry) restarts to a fresh start menu, whose badges panel shows the badges won.
	/// </summary>
	[Fact]
	public void ShopReviewsAwardBadgesShownOnTheStartMenu()
	{
		Harness.ToFirstShop();
		Today().Month = 5; Today().Day = 27;
		Harness.SellAndEndDay();
		Assert.Null(Harness.Active<ContainerDayEnd>());
		Harness.StepUntil(() => Harness.Active<ContainerEndingOptionMessage>() != null, "the review's badge", 1200);
		Assert.True(PlayerPrefs.HasKey("Badge_Tycoon") && PlayerPrefs.HasKey("First_Badge_Obtained"));
		Assert.Equal(new[] { 6, 0 }, new[] { Today().Month, Today().Day });
		Transform ending = Harness.Active<ContainerEndingOptionMessage>().transform;
		Seconds(5);
		Harness.Click(ending.Find("OkButton"));
		ToMap("the map after keep playing");
		ReopenShop();
		PlayerGlobals.Instance.AddExplorationPoints(10);
		Today().Month = 8; Today().Day = 27;
		Harness.SellAndEndDay();
		Harness.StepUntil(() => Harness.Active<ContainerEndingOptionMessage>() != null, "the second review's badge", 1200);
		Assert.True(PlayerPrefs.HasKey("Badge_Adventurer"));
		Seconds(5);
		Harness.Click(Harness.Active<ContainerEndingOptionMessage>().transform.Find("BackButton"));
		WaitForStartMenu();
		Assert.Equal(new[] { "Main" }, EngineHost.LoadedScenes);
		Assert.Equal(0, PG.GetNumberWorlds());

		Transform start = Harness.Active<ContainerStartMenu>().transform;
		Assert.True(start.Find("Panel/Buttons/BadgeButton").gameObject.activeSelf);
		Harness.Active<ContainerStartMenu>().OnOpenBadges();
		Transform badges = Harness.Active<PanelCollections>().transform.Find("Panel_Badges/Grid");
		Harness.Frames(1);
		List<string> won = new List<string>();
		for (int i = 0; i < badges.childCount; i++)
			if (badges.GetChild(i).GetComponent<UIButton>().isEnabled) won.Add(badges.GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName);
		Assert.Equal(new[] { "Adventurer", "Tycoon" }, won);
		Assert.Empty(EngineHost.Errors);
	}
}
