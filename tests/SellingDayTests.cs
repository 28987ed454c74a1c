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

	/// <summary>Steps the day as a player watches it: reveals read, the shelf wiped when it gets dirty; until done.</summary>
	static void PlayUntil(System.Func<bool> done, string what, ShelfObject shelf, int maxFrames = 3600)
	{
		Harness.StepUntil(() =>
		{
			if (ShownReveal() != null) Harness.Click(ShownReveal().Find("BackButton"));
			if (shelf != null && shelf.GetDirtiness() > 30f && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag)) Harness.Click(shelf.transform);
			return done();
		}, what, maxFrames);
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
}
