using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>Issue 15: the selling day (J16-J23).</summary>
public class SellingDayTests
{
	private readonly ITestOutputHelper _out;
	public SellingDayTests(ITestOutputHelper o) { _out = o; }

	#region Helpers
	static Transform BottomMenu { get { return Harness.Active<PanelBottomMenu>().transform; } }
	static Transform Reveals { get { return Harness.Active<ContainerReveal>().transform; } }

	static List<CustomerCharacterObject> Customers
	{
		get
		{
			// By name: GetComponent on a placeholder would add the script it asks for.
			return GameObject.Find("/World").transform.Find("Characters").Cast<Transform>()
				.Where(t => DataGlobals.Instance.GetCharacterDataById(t.name) != null).Select(t => t.GetComponent<CustomerCharacterObject>()).ToList();
		}
	}

	/// <summary>The reveal popup waiting for its back button (a popup or a conversation line), or null.</summary>
	static Transform ShownReveal()
	{
		return Reveals.Cast<Transform>().Concat(Reveals.Find("ConversationPane").Cast<Transform>())
			.FirstOrDefault(t => t.name.EndsWith("(Clone)") && t.gameObject.activeSelf && t.Find("BackButton").gameObject.activeSelf);
	}

	/// <summary>Clicks away the reveals as they come up, as a player reads them, until none is left.</summary>
	static void CloseReveals()
	{
		Harness.Frames(40);
		for (Transform shown = ShownReveal(); shown != null; shown = ShownReveal())
		{
			Harness.Click(shown.Find("BackButton"));
			Harness.Frames(40);
		}
	}

	/// <summary>
	/// The first shop (Harness.ToFirstShop) with a Tall Shelf placed as a saved shop restores it, and these items put on
	/// it from storage; the reveals read.
	/// </summary>
	static ShelfObject StockedShop(params string[] items)
	{
		Harness.ToFirstShop();
		CloseReveals();
		ShelfObject shelf = GuiGlobals.Instance.CreateNewFixtureFromSave("table01", 1, new PointInt(2, 2), 100f, true, false);
		List<PointInt> slots = shelf.GetSellables().Keys.ToList();
		for (int i = 0; i < items.Length; i++)
		{
			PlayerGlobals.Instance.AddItemToStorage(items[i]);
			Assert.True(shelf.AddOrReplaceItem(items[i], slots[i]));
		}
		CloseReveals();
		return shelf;
	}

	/// <summary>The bottom menu's Finish button, and OK to its question.</summary>
	static void OpenForTheDay()
	{
		Harness.Click(BottomMenu.Find("FinishButton"));
		Harness.Click(Harness.Active<ContainerSimpleOptionMessage>().transform.Find("OkButton"));
	}

	/// <summary>Steps the day as a player watches it: reveals and tips read, the shelf wiped when it gets dirty; until done.</summary>
	static void PlayUntil(System.Func<bool> done, string what, ShelfObject shelf, int maxFrames = 3600)
	{
		Transform tip = Reveals.parent.Find("Container_MessageOverlay");
		Harness.StepUntil(() =>
		{
			if (ShownReveal() != null) Harness.Click(ShownReveal().Find("BackButton"));
			if (tip.gameObject.activeSelf && tip.Find("BackButton").gameObject.activeSelf) Harness.Click(tip.Find("BackButton"));
			if (shelf != null && shelf.GetDirtiness() > 30f && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag)) Harness.Click(shelf.transform);
			return done();
		}, what, maxFrames);
	}
	static Transform ActionMenu()
	{
		Harness.Click(BottomMenu.Find("Buttons/MenuImageButton1"));
		return Harness.Active<ContainerActionMenu>().transform;
	}

	static Transform Entry(Transform list, string name) { return list.Cast<Transform>().First(t => t.Find("Name").GetComponent<UILabel>().text == name); }

	static Transform ItemList { get { return Harness.Active<ContainerSelectItemMenu>().transform.Find("Panel_SelectItemScrollview/Table"); } }

	static string Message { get { return Reveals.parent.Find("Container_SimpleMessage/Label").GetComponent<UILabel>().text; } }

	/// <summary>A click on a shelf's slot: the pointer over the slot (a shelf's slots are 20 pixels square), then the click.</summary>
	static void ClickSlot(ShelfObject shelf, PointInt slot)
	{
		EngineHost.MousePosition = Camera.main.WorldToScreenPoint(shelf.transform.TransformPoint(new Vector3(slot.x * 20 + 10, slot.y * 20 + 10, 0)));
		Harness.Frames(1);
		Harness.Click(shelf.transform);
	}
	#endregion

	/// <summary>
	/// J16: the Finish button's question; cancelled, the shop stays in setup; answered, StartWorld leaves setup, plays the
	/// town music, unlocks the shop actions on the first day and runs the world and the day clock. Classes whose liked item
	/// is not on display lose a quarter affinity point.
	/// </summary>
	[Fact]
	public void TheFinishButtonsQuestionStartsTheSellingDay()
	{
		StockedShop("sword00", "dagger00");
		PlayerGlobals.Instance.AddAffinityPoints("warrior00", 1);
		PlayerGlobals.Instance.AddAffinityPoints("mage00", 1);
		Transform finish = BottomMenu.Find("FinishButton");
		Assert.True(finish.gameObject.activeSelf);

		Harness.Click(finish);
		Harness.Click(Harness.Active<ContainerSimpleOptionMessage>().transform.Find("BackButton"));
		Harness.Frames(120);
		Assert.True(GuiGlobals.Instance.IsSetupMode());
		Assert.Equal(0f, GuiGlobals.Instance.GetDaytimePercent());
		Assert.Empty(Customers);

		OpenForTheDay();
		Assert.False(GuiGlobals.Instance.IsSetupMode());
		Assert.False(finish.gameObject.activeSelf);
		Assert.Equal("town", Harness.Active<MusicController>().musicSource.clip.name);
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Self_Action));
		Assert.Equal(1f, PlayerGlobals.Instance.GetAffinityPoints("warrior00"));
		Assert.Equal(0.75f, PlayerGlobals.Instance.GetAffinityPoints("mage00"));
		CloseReveals();
		Assert.False(GuiGlobals.Instance.IsPaused());
		Harness.StepUntil(() => Customers.Count >= 2 && GuiGlobals.Instance.GetDaytimePercent() > 0.1f, "customers walking by and the day going on");
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// J17: customers from the character bag come in and buy displayed items: gold up by the price, the item off its shelf,
	/// the sale in the day's list, the sold count and its quest; one sold below its price is a bargain. A poke raises a
	/// passer-by's chance once; a second poke while the first shows does nothing.
	/// </summary>
	[Fact]
	public void CustomersBuyDisplayedItemsAndAPokeRaisesTheirChance()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00", "shield00");
		ShelfItemObject discounted = shelf.GetSellables().Values.First(i => i.GetItemId() == "dagger00");
		discounted.SetPercent(0.5f);
		OpenForTheDay();
		CloseReveals();
		long gold = PlayerGlobals.Instance.GetGold();

		Harness.StepUntil(() => Customers.Any(c => c.transform.position.x > 150f && c.transform.position.x < 350f), "a customer on the way");
		CustomerCharacterObject poked = Customers.First(c => c.transform.position.x > 150f && c.transform.position.x < 350f);
		UICamera.Click(poked.gameObject);
		UICamera.Click(poked.gameObject);
		Assert.Equal(1, PlayerGlobals.Instance._customersPoked);
		Assert.InRange(PokeBonus(poked), 25, 44);

		bool bargain = false;
		PlayUntil(() =>
		{
			bargain |= Customers.Any(c => c.transform.Find("Emoticon").gameObject.activeSelf && c.transform.Find("Emoticon").GetComponent<tk2dSprite>().CurrentSprite.name == "emoticon_bargain");
			return PlayerGlobals.Instance.GetSessionResults().Count >= 2 && !discounted.HasItem();
		}, "two sales, one of them the knife", shelf);

		List<SessionItemStruct> sales = PlayerGlobals.Instance.GetSessionResults();
		Assert.Equal(gold + sales.Sum(s => s.SoldPrice), PlayerGlobals.Instance.GetGold());
		Assert.Contains(sales, s => s.Name == "Short Knife");
		Assert.True(bargain);
		Assert.Equal(3 - sales.Count, PlayerGlobals.Instance.GetDisplayItemQuantity());
		Assert.Equal(3 - sales.Count, shelf.GetNumberItems());
		Assert.Equal(sales.Count, PlayerGlobals.Instance.GetTotalNumberSold());
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Sell_1_Item));
		Assert.All(Customers, c => Assert.Contains(c.name, PlayerGlobals.Instance.GetUnlockedClasses()));
		Assert.Empty(EngineHost.Errors);
	}

	static int PokeBonus(CustomerCharacterObject c)
	{
		return (int)typeof(CustomerCharacterObject).GetField("_tempPokeBonus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c);
	}

	/// <summary>
	/// J18: the action menu's advertise (the roulette's face, then a wave of that customer), call (a customer falls in)
	/// and polish (a clicked item shines) each take their price; polish is refused while the gold is short.
	/// </summary>
	[Fact]
	public void ShopActionsArePaidForAndRefusedWhenGoldIsShort()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00", "shield00", "boots00");
		OpenForTheDay();
		CloseReveals();
		PlayUntil(() => PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag), "the polish rag", shelf);
		Harness.Click(shelf.transform);
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Customer_Wave);
		CloseReveals();
		long gold = PlayerGlobals.Instance.GetGold();

		Harness.Click(ActionMenu().Find("WaveButton"));
		Assert.Equal(gold - 500, PlayerGlobals.Instance.GetGold());
		Transform roulette = Harness.Active<PopupWave>().transform;
		Harness.Frames(30);
		string face = roulette.Find("Face/Sprite").GetComponent<UISprite>().spriteName;
		Harness.Click(roulette.Find("BackButton"));
		string advertised = PlayerGlobals.Instance.GetUnlockedClasses().First(id => DataGlobals.Instance.GetCharacterDataById(id).face_sprite == face);
		PlayUntil(() => Customers.Count(c => c.name == advertised) >= 5, "a wave of " + advertised, shelf);
		Assert.Equal(1f, Time.timeScale);

		int before = Customers.Count;
		Harness.Click(ActionMenu().Find("CallButton"));
		Assert.Equal(gold - 600, PlayerGlobals.Instance.GetGold());
		Assert.Equal(before + 1, Customers.Count);
		Assert.InRange(PokeBonus(Customers.Last()), 50, 74);

		Harness.Click(ActionMenu().Find("PolishButton"));
		Assert.True(GuiGlobals.Instance.IsPolishMode());
		PointInt swordSlot = shelf.GetSellables().First(kv => kv.Value.GetItemId() == "sword00").Key;
		ClickSlot(shelf, swordSlot);
		Assert.Equal("You don't have enough money :(", Message);
		Assert.Equal(0f, shelf.GetShelfItemObject(swordSlot).GetShine());

		Harness.Click(Reveals.parent.Find("Container_SimpleMessage/BackButton"));
		Harness.Click(Harness.Active<ContainerActionMenu>().transform.Find("BackButton"));
		PlayUntil(() => PlayerGlobals.Instance.GetGold() >= 50, "a sale", shelf);
		gold = PlayerGlobals.Instance.GetGold();
		PointInt left = shelf.GetSellables().First(kv => kv.Value.HasItem()).Key;
		Harness.Click(ActionMenu().Find("PolishButton"));
		ClickSlot(shelf, left);
		Assert.Equal(gold - 50, PlayerGlobals.Instance.GetGold());
		Assert.InRange(shelf.GetShelfItemObject(left).GetShine(), 0.99f, 1f);
		Assert.True(PlayerGlobals.Instance.HasSeenTutorial("polish_tutorial"));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// J20: a completed quest's popup grants its first reward when it shows (gold, an item, a recipe, an outfit, a bag), one
	/// popup at a time; a quest completed again shows nothing. A conversation pauses the shop and goes on line by line,
	/// its last line resuming the shop; an automatic reveal hides itself without pausing.
	/// </summary>
	[Fact]
	public void RevealsGrantTheirFirstRewardAndConversationsGoLineByLine()
	{
		ShelfObject shelf = StockedShop("sword00");
		Assert.Equal(500 + 100, PlayerGlobals.Instance.GetGold());

		Assert.True(PlayerGlobals.Instance.Unlock(Constants.UnlockId.Built_First_Shelf));
		Assert.True(PlayerGlobals.Instance.Unlock(Constants.UnlockId.Blacksmith_Crafting));
		Assert.True(PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Closet));
		Assert.True(PlayerGlobals.Instance.Unlock(Constants.UnlockId.Beat_Desert_Area));
		Assert.False(PlayerGlobals.Instance.Unlock(Constants.UnlockId.First_Time_Shop));
		Harness.Frames(40);
		Assert.Equal("First Table", ShownReveal().Find("TitleBg/Name").GetComponent<UILabel>().text);
		Assert.Equal(2, PlayerGlobals.Instance.GetStoredItemQuantity("sword00"));
		Assert.False(PlayerGlobals.Instance.DoesRecipeExist("sword_stone_00_recipe"));
		CloseReveals();
		Assert.True(PlayerGlobals.Instance.DoesRecipeExist("sword_stone_00_recipe"));
		Assert.True(PlayerGlobals.Instance.DoesOutfitExist("outfit_pirate00"));
		Assert.True(PlayerGlobals.Instance.DoesBagExist("bag01"));
		Assert.Equal(600, PlayerGlobals.Instance.GetGold());

		OpenForTheDay();
		CloseReveals();
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Blacksmith);
		Harness.Frames(40);
		Assert.True(GuiGlobals.Instance.IsPaused());
		Transform line = ShownReveal();
		Assert.Equal("Hello there! I forge weapons for a living.", line.Find("Label").GetComponent<UILabel>().text);
		Harness.Click(line.Find("BackButton"));
		Assert.Equal("Bring me materials and a base item, and I will teach you to craft.", line.Find("Label").GetComponent<UILabel>().text);
		Assert.True(GuiGlobals.Instance.IsPaused());
		Harness.Click(line.Find("BackButton"));
		Assert.True(line == null);
		Assert.False(GuiGlobals.Instance.IsPaused());

		GuiGlobals.Instance.RevealAuto("Received a gift", "trunk_01", "A gift!", 2f);
		Harness.Frames(1);
		Transform auto = Reveals.Find("ConversationPane").Cast<Transform>().Single();
		Assert.False(GuiGlobals.Instance.IsPaused());
		Harness.StepUntil(() => auto == null, "the automatic reveal gone", 300);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// J22: the pollster asks the first unseen poll; left unanswered it stays unseen and is asked again; answered, the
	/// choice is recorded and the next poll is the one to ask. With every poll seen there is none to ask.
	/// </summary>
	[Fact]
	public void ThePollstersPollRecordsTheAnswerAndMarksThePollSeen()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00");
		OpenForTheDay();
		CloseReveals();
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Pollster);
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Pollster_Minions);
		CloseReveals();
		Assert.Equal("poll00", DataGlobals.Instance.GetPollQuestionId());

		Transform poll = AskedPoll(shelf);
		Assert.Equal("Which do you like better?", poll.Find("Label").GetComponent<UILabel>().text);
		Assert.Equal("Bows", poll.Find("Group/Toggle2/Label").GetComponent<UILabel>().text);
		Harness.Click(poll.Find("BackButton"));
		Assert.False(PlayerGlobals.Instance.HasSeenTutorial("poll00"));
		Assert.False(GuiGlobals.Instance.IsPaused());

		PlayUntil(() => !PlayerGlobals.Instance.IsOnScreen(Constants.HeroClass.Pollster, Constants.Gender.Female), "the pollster gone", shelf);
		poll = AskedPoll(shelf);
		Assert.Equal("Which do you like better?", poll.Find("Label").GetComponent<UILabel>().text);
		Harness.Click(poll.Find("Group/Toggle2"));
		Harness.Click(poll.Find("BackButton"));
		Assert.Equal(new[] { "bow" }, PlayerGlobals.Instance._choices);
		Assert.True(PlayerGlobals.Instance.HasSeenTutorial("poll00"));
		Assert.Equal(1, DataGlobals.Instance.GetPollsLeft());
		Assert.Equal("poll01", DataGlobals.Instance.GetPollQuestionId());
		Assert.False(GuiGlobals.Instance.IsPaused());

		PlayerGlobals.Instance.CompleteTutorial("poll01");
		Assert.Null(DataGlobals.Instance.GetPollQuestionId());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The pollster brought to the shop as a special customer, and her question when she comes by.</summary>
	static Transform AskedPoll(ShelfObject shelf)
	{
		GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Pollster, Constants.Gender.Female);
		PlayUntil(() => Harness.Active<ContainerSimpleToggleMessage>() != null, "the pollster's question", shelf);
		return Harness.Active<ContainerSimpleToggleMessage>().transform;
	}

	/// <summary>
	/// J23: a bird's first click gives 1..9 gold at shop level 1; clicks while its face shows are ignored; its second to
	/// fourth clicks give gold, a gift (one the heroes give, here a mission's reward) or take gold as the rolls say; the
	/// fifth gives nothing.
	/// </summary>
	[Fact]
	public void BirdsGiveOrTakeGoldOrGiveAGiftAsTheirRollsSay()
	{
		StockedShop("sword00");
		OpenForTheDay();
		CloseReveals();
		Transform characters = GameObject.Find("/World").transform.Find("Characters");
		Harness.StepUntil(() => characters.Cast<Transform>().Any(t => t.name.StartsWith("Pet_Bird")), "a bird", 1200);
		GameObject bird = characters.Cast<Transform>().First(t => t.name.StartsWith("Pet_Bird")).gameObject;
		PlayerGlobals.Instance.GiveMissionRewards("m_warrior00_boots");

		Harness.Frames(1);
		long gold = PlayerGlobals.Instance.GetGold();
		int stored = PlayerGlobals.Instance.GetStoredItems().Sum(id => PlayerGlobals.Instance.GetStoredItemQuantity(id));
		UICamera.Click(bird);
		Assert.InRange(PlayerGlobals.Instance.GetGold() - gold, 1, 9);
		gold = PlayerGlobals.Instance.GetGold();
		UICamera.Click(bird);
		Assert.Equal(gold, PlayerGlobals.Instance.GetGold());
		for (int click = 2; click <= 5; click++)
		{
			Harness.Frames(3 * 60 + 1);
			UICamera.Click(bird);
			long change = PlayerGlobals.Instance.GetGold() - gold;
			int gifts = PlayerGlobals.Instance.GetStoredItems().Sum(id => PlayerGlobals.Instance.GetStoredItemQuantity(id)) - stored;
			if (click == 5) Assert.True(change == 0 && gifts == 0);
			else Assert.True((change >= 1 && change <= 14) || change == 100 || (change <= -1 && change >= -9) || (change == 0 && gifts == 1 && PlayerGlobals.Instance.GetStoredItemQuantity("herb00") == 3), "click " + click + ": " + change + " gold, " + gifts + " gifts");
			gold = PlayerGlobals.Instance.GetGold();
			stored += gifts;
		}
		Assert.Equal(5, PlayerGlobals.Instance._clickablesClicked.Values.Sum());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// J21: a special hero asks for an item; an item that doesn't meet the request is refused; the right one leaves storage
	/// and sends the hero on its mission; two days on, the hero comes back with the rewards, which also become gifts.
	/// </summary>
	[Fact]
	public void AHeroSentOnAMissionBringsItsRewardsOnALaterDay()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00");
		foreach (string id in new[] { "staff00", "boots00", "herb00" })
		{
			PlayerGlobals.Instance.AddItemToStorage(id);
		}
		PlayerGlobals.Instance.CheatAffinities();
		while (PlayerGlobals.Instance.CheckForAffinityEvents(Constants.HeroClass.Warrior, Constants.Gender.Male)) { }
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Park);
		CloseReveals();
		OpenForTheDay();
		CloseReveals();

		Transform offer = MissionOffer(shelf);
		Assert.Equal(Constants.MenuButton.Mission, GuiGlobals.Instance.GetMode());
		Harness.Click(offer.Find("OkButton"));
		Harness.Click(Entry(ItemList, "Green Herb"));
		Harness.Click(Harness.Active<ContainerSimpleOptionMessage>().transform.Find("OkButton"));
		Assert.Equal("The item did not meet the requirements", Message);
		Assert.Equal(1, PlayerGlobals.Instance.GetStoredItemQuantity("herb00"));
		Harness.Click(Reveals.parent.Find("Container_SimpleMessage/BackButton"));
		Assert.False(GuiGlobals.Instance.IsPaused());

		PlayUntil(() => !PlayerGlobals.Instance.IsOnScreen(Constants.HeroClass.Warrior, Constants.Gender.Male), "the hero gone", shelf);
		offer = MissionOffer(shelf);
		Assert.Equal("A Sharper Blade", offer.Find("LabelTop").GetComponent<UILabel>().text);
		Harness.Click(offer.Find("OkButton"));
		Harness.Click(Entry(ItemList, "Oak Staff"));
		Harness.Click(Harness.Active<ContainerSimpleOptionMessage>().transform.Find("OkButton"));
		Assert.Equal(0, PlayerGlobals.Instance.GetStoredItemQuantity("staff00"));
		Assert.True(PlayerGlobals.Instance.IsHeroOnQuest("warrior00"));
		Assert.False(GuiGlobals.Instance.IsPaused());
		Assert.Equal(Constants.MenuButton.None, GuiGlobals.Instance.GetMode());

		PlayUntil(() => !PlayerGlobals.Instance.IsOnScreen(Constants.HeroClass.Warrior, Constants.Gender.Male), "the hero gone", shelf);
		Assert.False(PlayerGlobals.Instance.TryCompleteHeroQuest("warrior00"));
		PlayerGlobals.Instance.PassDays(2);
		GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Warrior, Constants.Gender.Male);
		PlayUntil(() => !PlayerGlobals.Instance.IsHeroOnQuest("warrior00"), "the hero back", shelf);
		Assert.Equal(2, PlayerGlobals.Instance.GetStoredItemQuantity("potion00"));
		Assert.Equal(3, PlayerGlobals.Instance.GetStoredItemQuantity("walnut00"));
		Assert.Equal(new[] { "potion00", "walnut00" }, PlayerGlobals.Instance.GetGifts(Constants.HeroClass.Warrior));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The special warrior brought by until he offers a quest (his bulb), then the bulb clicked: the mission's offer.</summary>
	static Transform MissionOffer(ShelfObject shelf)
	{
		CustomerCharacterObject hero = null;
		PlayUntil(() =>
		{
			if (!PlayerGlobals.Instance.IsOnScreen(Constants.HeroClass.Warrior, Constants.Gender.Male))
			{
				GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Warrior, Constants.Gender.Male);
			}
			hero = Customers.FirstOrDefault(c => c.name == "warrior00" && c.transform.Find("Quest").gameObject.activeSelf && c.transform.Find("Quest/Bulb").gameObject.activeSelf);
			return hero != null;
		}, "a hero asking for an item", shelf);
		Harness.Click(hero.transform.Find("Quest"));
		return Harness.Active<ContainerMissionMessage>().transform;
	}

	/// <summary>
	/// J19: a special customer's first visit tells its class's story (the blacksmith's conversation, then the training
	/// grounds); a hero who likes the shop gives one of the class's gifts into storage; the shopkeeper thinks aloud when
	/// clicked while the shop sells, and not in setup.
	/// </summary>
	[Fact]
	public void SpecialCustomersTellTheirStoryGiveGiftsAndTheShopkeeperThinks()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00", "shield00", "boots00");
		PlayerGlobals.Instance.CheatAffinities();
		while (PlayerGlobals.Instance.CheckForAffinityEvents(Constants.HeroClass.Warrior, Constants.Gender.Female)) { }
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Park);
		PlayerGlobals.Instance.GiveMissionRewards("m_warrior00_boots");
		// The stars' tip read on an earlier day (it pauses the shop with no button of its own).
		PlayerGlobals.Instance.CompleteTutorial("special_characters");
		CloseReveals();
		Transform keeper = GameObject.Find("/World").transform.Find("SelfGraphic");
		for (int i = 0; i < 10; i++) Harness.Click(keeper);
		Assert.False(keeper.Find("TextBg").gameObject.activeSelf);
		OpenForTheDay();
		CloseReveals();

		Harness.StepUntil(() => { Harness.Click(keeper); return keeper.Find("TextBg").gameObject.activeSelf; }, "a thought", 20);
		Assert.Contains(keeper.Find("TextBg/TextMesh").GetComponent<tk2dTextMesh>().text, ThoughtsOf(DataGlobals.Instance));

		int herbs = PlayerGlobals.Instance.GetStoredItemQuantity("herb00");
		int popularity = PlayerGlobals.Instance._characterData.popularityPoints;
		CustomerCharacterObject giver = null;
		PlayUntil(() =>
		{
			if (!PlayerGlobals.Instance.IsOnScreen(Constants.HeroClass.Warrior, Constants.Gender.Female))
			{
				GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Warrior, Constants.Gender.Female);
			}
			giver = Customers.FirstOrDefault(c => c.name == "warrior01" && c.transform.Find("Quest").gameObject.activeSelf && c.transform.Find("Quest/Item").gameObject.activeSelf);
			return giver != null;
		}, "a gift offered", shelf);
		Harness.Click(giver.transform.Find("Quest"));
		Assert.Equal(herbs + 1, PlayerGlobals.Instance.GetStoredItemQuantity("herb00"));
		Assert.Equal(popularity + 2, PlayerGlobals.Instance._characterData.popularityPoints);
		Assert.False(giver.transform.Find("Quest").gameObject.activeSelf);

		PlayUntil(() => PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Blacksmith), "the blacksmith's visit", shelf);
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Training_Grounds));
		Assert.Empty(EngineHost.Errors);
	}

	static List<string> ThoughtsOf(DataGlobals data)
	{
		return (List<string>)typeof(DataGlobals).GetField("_listHeroThoughts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(data);
	}

	/// <summary>
	/// J19's dirt: once the polish rag is known, customers won't buy from a table dirtier than they stand (their disgust);
	/// a click on the table wipes a quarter of its dirt away, and the next customers buy again.
	/// </summary>
	[Fact]
	public void NothingSellsFromADirtyTableUntilItIsWiped()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00", "shield00");
		OpenForTheDay();
		CloseReveals();
		bool disgust = false;
		PlayUntil(() =>
		{
			disgust |= Customers.Any(c => c.transform.Find("Emoticon").gameObject.activeSelf && c.transform.Find("Emoticon").GetComponent<tk2dSprite>().CurrentSprite.name == "emoticon_disgust");
			return disgust;
		}, "a customer put off by the dirt", null);
		Assert.True(shelf.GetDirtiness() > 50f);
		Assert.Empty(PlayerGlobals.Instance.GetSessionResults());

		float dirt = shelf.GetDirtiness();
		Harness.Click(shelf.transform);
		Assert.InRange(shelf.GetDirtiness(), dirt - 25.5f, dirt - 24.5f);
		PlayUntil(() => PlayerGlobals.Instance.GetSessionResults().Count > 0, "a sale from the wiped table", shelf);
		Assert.Empty(EngineHost.Errors);
	}
}
