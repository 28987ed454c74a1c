using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>The selling day.</summary>
public class SellingDayTests
{
	#region Helpers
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

	/// <summary>PlayUntil, day after day (NextDay) while a day ends without it, for at most a week.</summary>
	static void PlayDaysUntil(System.Func<bool> done, string what, ShelfObject shelf)
	{
		for (int day = 0; !done(); day++)
		{
			Assert.True(day < 7, what + " within a week");
			if (day > 0) NextDay();
			PlayUntil(() => done() || GuiGlobals.Instance.GetDaytimePercent() > 0.9f, what, shelf);
		}
	}

	/// <summary>
	/// The next selling day in the same shop: today ended early from the bottom menu's exit (its question answered), the
	/// day's report's next-day button, the new morning's setup, and the Finish button.
	/// </summary>
	static void NextDay()
	{
		Harness.Click(BottomMenu.Find("ButtonsMenu/MenuTextButton2"));
		Answer();
		Harness.Click(Harness.Active<ContainerDayEnd>().transform.Find("RestartButton"));
		Harness.StepUntil(() => GuiGlobals.Instance.IsSetupMode() && BottomMenu.Find("FinishButton").gameObject.activeSelf, "the next morning");
		CloseReveals();
		OpenForTheDay();
		CloseReveals();
	}

	static Transform ActionMenu()
	{
		Harness.Click(BottomMenu.Find("Buttons/MenuImageButton1"));
		return Harness.Active<ContainerActionMenu>().transform;
	}

	/// <summary>The pointer over a shelf's slot (a shelf's slots are 20 pixels square), a frame for the shelf to see it.</summary>
	static void PointAt(ShelfObject shelf, PointInt slot)
	{
		EngineHost.MousePosition = Camera.main.WorldToScreenPoint(shelf.transform.TransformPoint(new Vector3(slot.x * 20 + 10, slot.y * 20 + 10, 0)));
		Harness.Frames(1);
	}
	#endregion

	/// <summary>
	/// The Finish button's question; cancelled, the shop stays in setup; answered, StartWorld leaves setup, plays the
	/// town music, unlocks the shop actions on the first day and runs the world (customers from both sides) and the day
	/// clock. Classes whose liked item is not on display lose a quarter affinity point.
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
		Answer("BackButton");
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
		// In the first twelve seconds no one coming from the right (x 400) has passed the shop (x 0); the others start at -400.
		Harness.StepUntil(() => Customers.Any(c => c.transform.position.x < 0f && c.transform.position.x > -390f) && Customers.Any(c => c.transform.position.x > 0f),
			"customers walking by from both sides");
		Assert.InRange(GuiGlobals.Instance.GetDaytimePercent(), 0.05f, 0.2f);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Customers from the character bag come in and buy displayed items: gold up by the price, the item off its shelf,
	/// the sale in the day's list, the sold count and its quest; sold below their price, they are bargains. A poke raises a
	/// passer-by's chance once; a second poke while the first shows does nothing.
	/// </summary>
	[Fact]
	public void CustomersBuyDisplayedItemsAndAPokeRaisesTheirChance()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00", "shield00");
		foreach (ShelfItemObject item in shelf.GetSellables().Values) item.SetPercent(0.9f);
		OpenForTheDay();
		CloseReveals();
		long gold = PlayerGlobals.Instance.GetGold();

		CustomerCharacterObject poked = null;
		PlayUntil(() =>
		{
			List<CustomerCharacterObject> coming = Customers.Where(c => !c.IsSpecial() && c.transform.position.x > 150f && c.transform.position.x < 350f).ToList();
			List<float> xs = coming.Select(c => c.transform.position.x).ToList();
			Harness.Frames(1);
			poked = coming.Where((c, i) => c != null && c.transform.position.x < xs[i]).FirstOrDefault();
			return poked != null;
		}, "a customer on the way to the shop", shelf);
		UICamera.Click(poked.gameObject);
		UICamera.Click(poked.gameObject);
		Assert.Equal(1, PlayerGlobals.Instance._customersPoked);
		Assert.InRange(PokeBonus(poked), 25, 44);

		bool bargain = false;
		PlayUntil(() =>
		{
			bargain |= Customers.Any(c => c.transform.Find("Emoticon").gameObject.activeSelf && c.transform.Find("Emoticon").GetComponent<tk2dSprite>().CurrentSprite.name == "emoticon_bargain");
			return PlayerGlobals.Instance.GetSessionResults().Count >= 2;
		}, "two sales", shelf);

		List<SessionItemStruct> sales = PlayerGlobals.Instance.GetSessionResults();
		Assert.Equal(gold + sales.Sum(s => s.SoldPrice), PlayerGlobals.Instance.GetGold());
		Assert.All(sales, s => Assert.Contains(s.Name, new[] { "Iron Sword", "Short Knife", "Round Shield" }));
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
	/// The action menu's call, advertise and polish are refused while the gold is short; with gold, advertise (the
	/// roulette's face, then a wave of that customer, with time and its steps back as they were), call (a customer falls
	/// in) and polish (a clicked item shines) each take their price.
	/// </summary>
	[Fact]
	public void ShopActionsArePaidForAndRefusedWhenGoldIsShort()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00", "shield00", "boots00");
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Polish_Rag);
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Customer_Wave);
		CloseReveals();
		OpenForTheDay();
		CloseReveals();
		PointInt slot = shelf.GetSellables().Keys.First();

		PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetGold() - 40);
		Transform menu = ActionMenu();
		int customers = Customers.Count;
		UICamera.Click(menu.Find("CallButton").gameObject);
		UICamera.Click(menu.Find("WaveButton").gameObject);
		Assert.Equal(customers, Customers.Count);
		Assert.Null(Harness.Active<PopupWave>());
		Harness.Click(menu.Find("PolishButton"));
		PointAt(shelf, slot);
		UICamera.Click(shelf.gameObject);
		Assert.Equal("You don't have enough money :(", Message());
		Assert.Equal(0f, shelf.GetShelfItemObject(slot).GetShine());
		Assert.Equal(40, PlayerGlobals.Instance.GetGold());
		CloseMessage();
		Harness.Click(menu.Find("BackButton"));

		PlayerGlobals.Instance.AddGold(700);
		menu = ActionMenu();
		long gold = PlayerGlobals.Instance.GetGold();
		UICamera.Click(menu.Find("WaveButton").gameObject);
		Assert.Equal(gold - 500, PlayerGlobals.Instance.GetGold());
		Transform roulette = Harness.Active<PopupWave>().transform;
		Harness.Frames(30);
		string face = roulette.Find("Face/Sprite").GetComponent<UISprite>().spriteName;
		Harness.Click(roulette.Find("BackButton"));
		string advertised = PlayerGlobals.Instance.GetUnlockedClasses().First(id => DataGlobals.Instance.GetCharacterDataById(id).face_sprite == face);
		PlayUntil(() => Customers.Count(c => c.name == advertised) >= 5, "a wave of " + advertised, shelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.02f, Time.fixedDeltaTime);

		menu = ActionMenu();
		Assert.Null(Harness.Active<PopupWave>());
		gold = PlayerGlobals.Instance.GetGold();
		customers = Customers.Count;
		UICamera.Click(menu.Find("CallButton").gameObject);
		Assert.Equal(gold - 100, PlayerGlobals.Instance.GetGold());
		Assert.Equal(customers + 1, Customers.Count);
		Assert.InRange(PokeBonus(Customers.Last()), 50, 74);
		Harness.Frames(1);

		Harness.Click(ActionMenu().Find("PolishButton"));
		Assert.True(GuiGlobals.Instance.IsPolishMode());
		slot = shelf.GetSellables().First(kv => kv.Value.HasItem()).Key;
		PointAt(shelf, slot);
		gold = PlayerGlobals.Instance.GetGold();
		UICamera.Click(shelf.gameObject);
		Assert.Equal(gold - 50, PlayerGlobals.Instance.GetGold());
		Assert.Equal(1f, shelf.GetShelfItemObject(slot).GetShine());
		Assert.True(PlayerGlobals.Instance.HasSeenTutorial("polish_tutorial"));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// A completed quest's popup grants its first reward when it shows (gold, an item, a recipe, an outfit, a bag), one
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
		Assert.Equal("First Table", Label(ShownReveal(), "TitleBg/Name"));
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
		Assert.Equal("Hello there! I forge weapons for a living.", Label(line, "Label"));
		Harness.Click(line.Find("BackButton"));
		Assert.Equal("Bring me materials and a base item, and I will teach you to craft.", Label(line, "Label"));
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
	/// The pollster, her story and her minions told on her first visits, asks the first unseen poll; left unanswered it
	/// stays unseen and is asked again; answered, the choice is recorded and the next poll is the one to ask. With every
	/// poll seen there is none to ask.
	/// </summary>
	[Fact]
	public void ThePollstersPollRecordsTheAnswerAndMarksThePollSeen()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00");
		OpenForTheDay();
		CloseReveals();
		Assert.Equal("poll00", DataGlobals.Instance.GetPollQuestionId());

		Transform poll = AskedPoll(shelf);
		Assert.Equal("Which do you like better?", Label(poll, "Label"));
		Assert.Equal("Bows", Label(poll, "Group/Toggle2/Label"));
		Harness.Click(poll.Find("BackButton"));
		Assert.False(PlayerGlobals.Instance.HasSeenTutorial("poll00"));
		Assert.False(GuiGlobals.Instance.IsPaused());

		poll = AskedPoll(shelf);
		Assert.Equal("Which do you like better?", Label(poll, "Label"));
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

	/// <summary>
	/// The pollster brought to the shop as a special customer (as every tenth item sold brings her; again once she has gone),
	/// and her question when she comes by.
	/// </summary>
	static Transform AskedPoll(ShelfObject shelf)
	{
		PlayDaysUntil(() =>
		{
			if (!PlayerGlobals.Instance.IsOnScreen(Constants.HeroClass.Pollster, Constants.Gender.Female))
			{
				GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Pollster, Constants.Gender.Female);
			}
			return Harness.Active<ContainerSimpleToggleMessage>() != null;
		}, "the pollster's question", shelf);
		return Harness.Active<ContainerSimpleToggleMessage>().transform;
	}

	/// <summary>
	/// A bird's first click gives 1..9 gold at shop level 1; clicks while its face shows are ignored; its second to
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
		string[] critters = { "Pet_Bird", "Pet_Bird2", "Pet_Bird3", "Tumbleweed" };
		PlayDaysUntil(() => characters.Cast<Transform>().Any(t => critters.Contains(t.name)), "a bird", null);
		GameObject bird = characters.Cast<Transform>().First(t => critters.Contains(t.name)).gameObject;
		PlayerGlobals.Instance.GiveMissionRewards("m_warrior00_boots");

		long gold = PlayerGlobals.Instance.GetGold();
		UICamera.Click(bird);
		Assert.InRange(PlayerGlobals.Instance.GetGold() - gold, 1, 9);
		gold = PlayerGlobals.Instance.GetGold();
		UICamera.Click(bird);
		Assert.Equal(gold, PlayerGlobals.Instance.GetGold());
		for (int click = 2; click <= 5; click++)
		{
			Harness.Frames(3 * 60 + 1);
			gold = PlayerGlobals.Instance.GetGold();
			int herbs = PlayerGlobals.Instance.GetStoredItemQuantity("herb00");
			UICamera.Click(bird);
			long change = PlayerGlobals.Instance.GetGold() - gold;
			int gifts = PlayerGlobals.Instance.GetStoredItemQuantity("herb00") - herbs;
			if (click == 5) Assert.True(change == 0 && gifts == 0);
			else Assert.True((change >= 1 && change <= 14) || change == 100 || (change <= -1 && change >= -9) || (change == 0 && gifts == 1), "click " + click + ": " + change + " gold, " + gifts + " gifts");
		}
		Assert.Equal(5, PlayerGlobals.Instance._clickablesClicked.Values.Sum());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// A special hero asks for an item; an item that doesn't meet the request is refused; the right one leaves storage
	/// and sends the hero on his mission; he comes back with its rewards once its days have passed, and they become the
	/// gifts of his class.
	/// </summary>
	[Fact]
	public void AHeroSentOnAMissionBringsItsRewardsOnALaterDay()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00", "shield00", "boots00");
		PlayerGlobals.Instance.AddItemToStorage("staff00");
		PlayerGlobals.Instance.AddItemToStorage("herb00");
		PlayerGlobals.Instance.CheatAffinities();
		while (PlayerGlobals.Instance.CheckForAffinityEvents(Constants.HeroClass.Mage, Constants.Gender.Male)) { }
		PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Park);
		PlayerGlobals.Instance.CompleteTutorial("special_characters");
		CloseReveals();
		OpenForTheDay();
		CloseReveals();

		Transform offer = MissionOffer(shelf);
		Assert.Equal("A New Staff", Label(offer, "LabelTop"));
		Assert.Equal(Constants.MenuButton.Mission, GuiGlobals.Instance.GetMode());
		Harness.Click(offer.Find("OkButton"));
		Harness.Click(Entry(ItemList, "Green Herb"));
		Answer();
		Assert.Equal("The item did not meet the requirements", Message());
		Assert.Equal(1, PlayerGlobals.Instance.GetStoredItemQuantity("herb00"));
		CloseMessage();
		Assert.False(GuiGlobals.Instance.IsPaused());

		offer = MissionOffer(shelf);
		Harness.Click(offer.Find("OkButton"));
		Harness.Click(Entry(ItemList, "Oak Staff"));
		Answer();
		Assert.Equal(0, PlayerGlobals.Instance.GetStoredItemQuantity("staff00"));
		Assert.True(PlayerGlobals.Instance.IsHeroOnQuest("mage00"));
		Assert.False(GuiGlobals.Instance.IsPaused());
		Assert.Equal(Constants.MenuButton.None, GuiGlobals.Instance.GetMode());

		NextDay();
		NextDay();
		Assert.False(PlayerGlobals.Instance.TryCompleteHeroQuest("mage00"));
		NextDay();
		GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Mage, Constants.Gender.Male);
		PlayUntil(() => !PlayerGlobals.Instance.IsHeroOnQuest("mage00"), "the hero back", shelf);
		Assert.Equal(3, PlayerGlobals.Instance.GetStoredItemQuantity("powder00"));
		Assert.Equal(new[] { "powder00" }, PlayerGlobals.Instance.GetGifts(Constants.HeroClass.Mage));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The special mage brought by, day after day, until he offers a quest (his bulb); then the bulb clicked: the mission's
	/// offer.
	/// </summary>
	static Transform MissionOffer(ShelfObject shelf)
	{
		CustomerCharacterObject hero = null;
		PlayDaysUntil(() =>
		{
			if (!PlayerGlobals.Instance.IsOnScreen(Constants.HeroClass.Mage, Constants.Gender.Male))
			{
				GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Mage, Constants.Gender.Male);
			}
			hero = Customers.FirstOrDefault(c => c.name == "mage00" && c.transform.Find("Quest").gameObject.activeSelf && c.transform.Find("Quest/Bulb").gameObject.activeSelf);
			return hero != null;
		}, "a hero asking for an item", shelf);
		Harness.Click(hero.transform.Find("Quest"));
		return Harness.Active<ContainerMissionMessage>().transform;
	}

	/// <summary>
	/// A special customer's first visit tells its class's story (the blacksmith's conversation, then the training
	/// grounds); a hero who likes the shop gives one of the class's gifts into storage; the shopkeeper thinks aloud when
	/// clicked while the shop sells, and not in setup.
	/// </summary>
	[Fact]
	public void SpecialCustomersTellTheirStoryGiveGiftsAndTheShopkeeperThinks()
	{
		ShelfObject shelf = StockedShop("sword00", "dagger00", "shield00", "boots00");
		PlayerGlobals.Instance.CheatAffinities();
		foreach (Constants.Gender gender in new[] { Constants.Gender.Male, Constants.Gender.Female })
		{
			while (PlayerGlobals.Instance.CheckForAffinityEvents(Constants.HeroClass.Warrior, gender)) { }
		}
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
		PlayDaysUntil(() =>
		{
			foreach (Constants.Gender gender in new[] { Constants.Gender.Male, Constants.Gender.Female })
			{
				if (!PlayerGlobals.Instance.IsOnScreen(Constants.HeroClass.Warrior, gender))
				{
					GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Warrior, gender);
				}
			}
			giver = Customers.FirstOrDefault(c => c.IsSpecial() && c.GetHeroClass() == Constants.HeroClass.Warrior && c.transform.Find("Quest").gameObject.activeSelf && c.transform.Find("Quest/Item").gameObject.activeSelf);
			return giver != null;
		}, "a gift offered", shelf);
		Harness.Click(giver.transform.Find("Quest"));
		Assert.Equal(herbs + 1, PlayerGlobals.Instance.GetStoredItemQuantity("herb00"));
		Assert.Equal(popularity + 2, PlayerGlobals.Instance._characterData.popularityPoints);
		Assert.False(giver.transform.Find("Quest").gameObject.activeSelf);

		PlayDaysUntil(() => PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Blacksmith), "the blacksmith's visit", shelf);
		Assert.True(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Training_Grounds));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The unlocks that come from play: an item stored opens the inventory and five of one the bulk bin; a second outfit the
	/// closet; a pet adopted the pets; the second storefront bought unlocks its purchase and the second shop; the tenth item
	/// sold Advertise and each tenth brings the pollster; a shop opened brings in its wave the merchant (her story, her
	/// selling, then the managers), the noble (her story, then decorating and the contest) and, once the desert is open, the
	/// king; his park scene and a friend's hint open the cave; the Frozen Hall won lets the tunnel go on.
	/// </summary>
	[Fact]
	public void TheUnlocksComeFromPlay()
	{
		Harness.ToFirstShop();
		PlayerGlobals pg = PlayerGlobals.Instance;
		Assert.False(pg.IsQuestUnlocked(Constants.UnlockId.Salvage_Equipment));
		pg.AddItemToStorage("walnut00", 4);
		Assert.True(pg.IsQuestUnlocked(Constants.UnlockId.Salvage_Equipment));
		Assert.False(pg.IsQuestUnlocked(Constants.UnlockId.Unlock_Bulk_Bin));
		pg.AddItemToStorage("walnut00");
		pg.AddOutfit("outfit_hood00");
		pg.AddPet("pet00");
		Assert.True(pg.IsQuestUnlocked(Constants.UnlockId.Unlock_Bulk_Bin) && pg.IsQuestUnlocked(Constants.UnlockId.Unlock_Closet)
			&& pg.IsQuestUnlocked(Constants.UnlockId.Pet_Adoptions));

		foreach (Constants.UnlockId id in new[] { Constants.UnlockId.Unlock_Desert_Area, Constants.UnlockId.unlock_crystal_2 }) pg.Unlock(id);
		pg.IncreaseFlatStr(30);
		pg.AddGold(5000);
		LeaveShop();
		Transform map = Harness.Active<ContainerMapScroll>().transform;
		Harness.Click(map.Find("Panel_Mapscroll/WorldMap/desert00"));
		Harness.Click(map.Find("Panel_TownMap/Purchase"));
		Harness.Click(Harness.Active<ContainerInputMessage>().transform.Find("BackButton"));
		Assert.True(pg.IsQuestUnlocked(Constants.UnlockId.Purchase_Island_Shop) && pg.IsQuestUnlocked(Constants.UnlockId.Unlock_Second_Shop));
		// A shield on display, priced above what anyone pays, so that each day can open.
		Harness.StepUntil(() => Harness.Active<WorldController>() != null && GuiGlobals.Instance.IsSetupMode(), "the desert shop open");
		ShelfObject shelf = GuiGlobals.Instance.CreateNewFixtureFromSave("table01", 1, new PointInt(2, 2), 100f, true, false);
		pg.AddItemToStorage("shield00");
		shelf.AddOrReplaceItem("shield00", shelf.GetSellables().Keys.First());
		shelf.GetSellables().Values.First(item => item.HasItem()).SetPercent(5f);
		CloseReveals();
		OpenForTheDay();
		CloseReveals();
		pg.AddItemSold("sword00", Constants.HeroClass.Warrior, 9, 9);
		Assert.False(pg.IsQuestUnlocked(Constants.UnlockId.Unlock_Customer_Wave) || pg.IsOnScreen(Constants.HeroClass.Pollster, Constants.Gender.Female));
		pg.AddItemSold("sword00", Constants.HeroClass.Warrior, 1, 1);
		Assert.True(pg.IsQuestUnlocked(Constants.UnlockId.Unlock_Customer_Wave));
		Assert.Contains(Customers, c => c.name == "pollster00" && c.IsSpecial());

		for (int day = 0; !pg.IsQuestUnlocked(Constants.UnlockId.Manage_Shops) || !pg.IsQuestUnlocked(Constants.UnlockId.Try_Decoration_Contest)
			|| !pg.IsQuestUnlocked(Constants.UnlockId.Unlock_King); day++)
		{
			Assert.True(day < 6, "the merchant's, the noble's and the king's unlocks within six days");
			if (day > 0)
			{
				Harness.Click(map.Find("Panel_Mapscroll/WorldMap/desert00"));
				Harness.Click(map.Find("Panel_TownMap/YourShop"));
				Harness.StepUntil(() => Harness.Active<WorldController>() != null && GuiGlobals.Instance.IsSetupMode(), "the desert shop open");
				CloseReveals();
				OpenForTheDay();
			}
			PlayUntil(() => GuiGlobals.Instance.GetDaytimePercent() > 0.9f, "the day", shelf);
			Harness.Click(BottomMenu.Find("ButtonsMenu/MenuTextButton2"));
			Answer();
			Harness.Click(Harness.Active<ContainerDayEnd>().transform.Find("BackButton"));
			Harness.StepUntil(() => GuiGlobals.Instance.IsOnWorldMap() && !GuiGlobals.Instance.IsWorldStarted(), "back on the map");
		}
		Assert.True(pg.IsQuestUnlocked(Constants.UnlockId.Unlock_Pollster) && pg.IsQuestUnlocked(Constants.UnlockId.Merchant_Selling)
			&& pg.IsQuestUnlocked(Constants.UnlockId.Unlock_Noble_F) && pg.IsQuestUnlocked(Constants.UnlockId.Decorate_Shops));
		// The king's scene in the park, then a friend's crystal hint, open the cave.
		pg.Unlock(Constants.UnlockId.Unlock_Park);
		pg.Unlock(Constants.UnlockId.Warrior_Affinity_5);
		pg.AddAffinityPoints("warrior00", 3);
		CraftMerchantTrainingTests.OpenPark();
		CraftMerchantTrainingTests.Visit("Cutscene");
		Harness.Click(CraftMerchantTrainingTests.OpenPark().Find("warrior00"));
		CraftMerchantTrainingTests.Visit("Cutscene");
		Assert.True(pg.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info) && pg.IsQuestUnlocked(Constants.UnlockId.unlock_cave));

		Harness.Click(map.Find("Panel_Mapscroll/WorldMap/cave00"));
		Harness.Click(map.Find("Panel_TownMap/DungeonButtons/cave_dungeon00"));
		Harness.Click(map.Find("Panel_TownMap/Panel_Prepare/ReadyButton"));
		Transform tutorial = UI("Container_Center/Container_PuzzleUI/Panel/PaneTutorial");
		Harness.StepUntil(() => BattleManager.Instance != null && tutorial.gameObject.activeSelf, "the Frozen Hall's tutorial");
		Harness.Click(tutorial.Find("BackButton"));
		Harness.StepUntil(() => BattleManager.Instance.m_BattleEnded, "the Frozen Hall's fight", 6000);
		Harness.StepUntil(() => pg.IsQuestUnlocked(Constants.UnlockId.unlock_cave_dungeon), "the Frozen Hall won", 600);
		Assert.Empty(EngineHost.Errors);
	}

	static List<string> ThoughtsOf(DataGlobals data)
	{
		return (List<string>)typeof(DataGlobals).GetField("_listHeroThoughts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(data);
	}

	/// <summary>
	/// Dirt: once the polish rag is known, customers won't buy from a table dirtier than they stand (their disgust);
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
		int sold = PlayerGlobals.Instance.GetSessionResults().Count;
		Assert.True(shelf.GetDirtiness() > 50f);
		PlayUntil(() => shelf.GetDirtiness() >= 90f, "the table dirtier still", null);
		Assert.Equal(sold, PlayerGlobals.Instance.GetSessionResults().Count);

		for (float dirt = shelf.GetDirtiness(); dirt > 25f; dirt = shelf.GetDirtiness())
		{
			Harness.Click(shelf.transform);
			Assert.InRange(shelf.GetDirtiness(), dirt - 25.5f, dirt - 24.5f);
		}
		PlayDaysUntil(() => PlayerGlobals.Instance.GetSessionResults().Count > sold, "a sale from the wiped table", shelf);
		Assert.Empty(EngineHost.Errors);
	}
}
