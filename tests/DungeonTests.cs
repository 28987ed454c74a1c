using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>Dungeon preparation, the battle, the bag puzzle, the results and chests.</summary>
public class DungeonTests
{
	static Transform Town { get { return UI("Container_Menu/Container_Map/Panel_TownMap"); } }
	static Transform Prepare { get { return Town.Find("Panel_Prepare"); } }
	static Transform Puzzle(string path) { return UI("Container_Center/Container_PuzzleUI/" + path); }
	static bool Shown(Transform t) { return t.gameObject.activeSelf; }
	static List<LootObject> Row { get { return PuzzlePieceManager.Instance.m_PuzzleInQueue; } }

	/// <summary>
	/// A new game on the world map, its two tips read and closed, the state a test needs set, then the forest's panel
	/// opened from the map. Returns the test's folder.
	/// </summary>
	static string ToForest(System.Action setUp)
	{
		string dir = Harness.ToWorldMap();
		Harness.Click(Harness.Active<ContainerLessSimpleMessage>().transform.Find("BackButton"));
		Harness.StepUntil(() => Harness.Active<ContainerLessSimpleMessage>() != null, "the calendar tip");
		Harness.Click(Harness.Active<ContainerLessSimpleMessage>().transform.Find("BackButton"));
		setUp();
		Harness.Click(UI("Container_Menu/Container_Map/Panel_Mapscroll/WorldMap/forest00"));
		return dir;
	}

	/// <summary>dungeon00's drops made one item, fading after the given seconds: input made for a bag test.</summary>
	static DungeonData Drops(string id, int decaySeconds)
	{
		DungeonData dungeon = DataGlobals.Instance.GetDungeonDataById("dungeon00");
		dungeon.drops = new List<string> { id };
		dungeon.decay_speed = decaySeconds;
		return dungeon;
	}

	/// <summary>Clicks what starts the dungeon and waits for the battle, its enemies pooled.</summary>
	static void Begin(Transform button)
	{
		Harness.Click(button);
		Harness.StepUntil(() => BattleManager.Instance != null && Shown(Puzzle("")), "the battle started");
		Harness.Frames(1);
	}

	/// <summary>Begins the dungeon and closes its tutorial when it shows, as the player reads it.</summary>
	static void Enter(Transform button)
	{
		Begin(button);
		if (Shown(Puzzle("Panel/PaneTutorial"))) Harness.Click(Puzzle("Panel/PaneTutorial/BackButton"));
	}

	static void FightToTheEnd() { Harness.StepUntil(() => BattleManager.Instance.m_BattleEnded, "the fight over", 6000); }

	/// <summary>Waits for count pieces in the row above the bag, each built.</summary>
	static void WaitForLoot(int count)
	{
		Harness.StepUntil(() => Row.Count >= count && Row.TrueForAll(piece => piece.m_Pieces.Count > 0), count + " pieces of loot", 3000);
	}

	/// <summary>
	/// A drag of the piece onto the bag cell (x, y) as NGUI sends it to one of its cells: press, drag start, a drag frame
	/// (the piece follows the pointer), the pointer brought over the cell (there is no pointer here: the piece is put
	/// there, as the drag frames do), drag end, the release that drops it (ItemGrid.Update), the press's end.
	/// </summary>
	static void Drop(LootObject piece, int x, int y) { Drop(piece, InventoryScript.Instance.ReturnGridSpaceToWorldSpace(x, y)); }

	static void Drop(LootObject piece, Vector3 at)
	{
		ItemGrid cell = piece.m_Pieces[0];
		cell.SendMessage("OnPress", true);
		cell.SendMessage("OnDragStart");
		cell.SendMessage("OnDrag", Vector2.zero);
		piece.transform.position = new Vector3(at.x, at.y, -10f);
		piece.DraggingThisObject();
		piece.UpdateAllPieces();
		Harness.Frames(1);
		cell.SendMessage("OnDragEnd");
		piece.m_Selected = false;
		cell.TryPlacingObject();
		piece.UpdateAllPieces();
		cell.SendMessage("OnPress", false);
		Harness.Frames(1);
	}

	/// <summary>Picks the entry named name in the item menu that the button opens.</summary>
	static void Pick(Transform button, string name)
	{
		Harness.Click(button);
		Harness.Click(Entry(ItemList, name));
	}

	/// <summary>Opens dungeon00's prepare pane and picks the player's pet at index for the first pet slot.</summary>
	static void PreparePet(int index)
	{
		Harness.Click(Town.Find("DungeonButtons/dungeon00"));
		Harness.Click(Prepare.Find("Pets/Companion0"));
		Harness.Click(Harness.Active<ContainerCollectionsPane>().transform.Find("Panel_CollectionScrollview/Grid").GetChild(index));
	}

	static Color[] Circles(Transform dungeonButton)
	{
		return new[] { "1", "2", "3" }.Select(n => dungeonButton.Find("Circles/" + n).GetComponent<UISprite>().color).ToArray();
	}

	#region Preparation
	/// <summary>
	/// The forest's panel lists its dungeons with their price and danger; the prepare pane puts the bag, weapon, armour,
	/// buff, a belt item, a pet (in the slot clicked, and greyed out for the next), a bought friend slot and a companion in
	/// the loadout, and ready pays the price and starts the Puzzle scene with the pet's button.
	/// </summary>
	[Fact]
	public void PreparingADungeonSetsTheLoadoutAndReadyPaysForThePuzzle()
	{
		ToForest(() =>
		{
			foreach (Constants.UnlockId id in new[] { Constants.UnlockId.Merchant_Selling, Constants.UnlockId.Unlock_Another_Forest_Dungeon,
				Constants.UnlockId.unlock_cave, Constants.UnlockId.Warrior_Affinity_5 }) PG.Unlock(id);
			PG.AddAffinityPoints("warrior00", 3);
			PG.AddBag("bag01");
			PG.AddPet("pet00");
			PG.AddPet("pet01");
			PG.IncreaseFlatStr(4);
			PG.AddGold(5000);
			foreach (string id in new[] { "sword00", "shield00", "buff_fruit01", "potion00", "herb00" }) PG.AddItemToStorage(id, 2);
		});

		Transform buttons = Town.Find("DungeonButtons");
		Assert.Equal(new[] { "dungeon00", "dungeon01" }, buttons.Cast<Transform>().Select(t => t.name));
		Assert.Equal("FREE ENTRY", Label(buttons, "dungeon00/Cost"));
		Assert.Equal("100", Label(buttons, "dungeon01/Cost"));
		Assert.Equal("Forest Depths", Label(buttons, "dungeon01/Label"));
		// Strength 4 against 2.8 times the level: above the first's 3 (safe), within two of the second's 6 (risky).
		Assert.Equal(new[] { Color.green, Color.white, Color.white }, Circles(buttons.Find("dungeon00")));
		Assert.Equal(new[] { Color.yellow, Color.yellow, Color.white }, Circles(buttons.Find("dungeon01")));

		Harness.Click(buttons.Find("dungeon01"));
		Assert.True(Shown(Prepare));
		Harness.Click(Town.Find("YourBag"));
		Assert.Equal(new[] { "bag00", "bag01" }, Town.Find("Panel_Bag/Panel/Grid").Cast<Transform>().Select(t => t.name));
		Harness.Click(Town.Find("Panel_Bag/Panel/Grid/bag01"));
		Pick(Prepare.Find("Buffs/Weapon"), "Iron Sword");
		Pick(Prepare.Find("Buffs/Armor"), "Round Shield");
		Pick(Prepare.Find("Buffs/Buff"), "Berry Cup");
		Pick(Prepare.Find("AddButton"), "Red Tonic");
		Assert.Equal("bag01", PG.GetCurrentBag());
		Assert.Equal(new[] { "sword00", "shield00", "buff_fruit01" }, new[] { PG.GetSelfWeapon(), PG.GetSelfArmor(), PG.GetDungeonItem() });
		Assert.Equal(new[] { "potion00" }, PG.GetItemsBrought());
		Assert.Equal("[FF8300]BELT[-] 1/1", Label(Prepare, "Accents/TitleBelt"));
		Assert.False(Prepare.Find("AddButton").GetComponent<UIButton>().isEnabled);
		Assert.StartsWith("[ffcc00]Buff Bonus:[-] Enemies start with 10 less health\n[ffcc00]Weapon Bonus[-] attack:3", Label(Prepare, "Buffs/Desc"));

		Harness.Click(Prepare.Find("Pets/Companion1"));
		Transform pets = Harness.Active<ContainerCollectionsPane>().transform;
		Harness.Click(pets.Find("Panel_CollectionScrollview/Grid").GetChild(1));
		Assert.Equal(new[] { "pet01" }, PG.GetActivePets());
		Assert.Equal("Biscuit", Label(Prepare, "Pets/Companion1/Name"));
		Harness.Click(Prepare.Find("Pets/Companion2"));
		Assert.Equal(new[] { true, false }, pets.Find("Panel_CollectionScrollview/Grid").Cast<Transform>().Select(t => t.GetComponent<UIButton>().isEnabled));
		Harness.Click(pets.Find("BackButton"));

		long gold = PG.GetGold();
		Harness.Click(Prepare.Find("PurchaseFriend"));
		Answer();
		Assert.Equal(2, PG.GetUnlockedFriendCount());
		Assert.Equal(gold - 5000, PG.GetGold());
		Harness.Click(Prepare.Find("Friends/Companion1"));
		Harness.Click(Town.Find("Panel_Chars/CharButtons/warrior00"));
		Assert.Equal(new[] { "warrior00" }, PG.GetActiveCompanions());

		Enter(Prepare.Find("ReadyButton"));
		Assert.Equal(gold - 5000 - 100, PG.GetGold());
		Assert.Equal(new[] { "Puzzle" }, EngineHost.LoadedScenes);
		Assert.Equal("dungeon01", PG.GetCurrentDungeonId());
		Assert.Equal("Use Biscuit\nPower: armor", Label(UI("Container_Bottom/ContainerPuzzleMenu"), "PetPower1/Label"));
		Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(1, 4).Select(i => UI("Container_Bottom/ContainerPuzzleMenu/PetPower" + i).gameObject.activeSelf));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Short of gold, a dungeon entered straight from its button (before merchant selling), a friend slot and the ready
	/// button are refused with a message: nothing is paid, no exploration points are given, no battle starts.
	/// </summary>
	[Fact]
	public void AFriendSlotAndTheDungeonAreRefusedWithoutTheGold()
	{
		ToForest(() =>
		{
			foreach (Constants.UnlockId id in new[] { Constants.UnlockId.Unlock_Another_Forest_Dungeon, Constants.UnlockId.unlock_cave }) PG.Unlock(id);
			PG.SubtractGold(PG.GetGold() - 60);
		});
		int points = PG._characterData.explorationPoints;

		Harness.Click(Town.Find("DungeonButtons/dungeon01"));
		Assert.Equal("You don't have enough money :(", Message());
		CloseMessage();
		Assert.Equal(points, PG._characterData.explorationPoints);
		PG.Unlock(Constants.UnlockId.Merchant_Selling);

		Harness.Click(Town.Find("DungeonButtons/dungeon01"));
		Harness.Click(Prepare.Find("PurchaseFriend"));
		Assert.Equal("You don't have enough money :(", Message());
		CloseMessage();
		Harness.Click(Prepare.Find("ReadyButton"));
		Assert.Equal("You don't have enough money :(", Message());
		Harness.Frames(5);

		Assert.Equal(60, PG.GetGold());
		Assert.Equal(1, PG.GetUnlockedFriendCount());
		Assert.DoesNotContain("Puzzle", EngineHost.LoadedScenes);
		Assert.True(Shown(Prepare));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Choosing the endless tunnel (with its unlock) shows the enemy count row; its arrows set the count and the price on
	/// the tunnel's button, and ready pays that price for a battle of that many enemies. A forest dungeon shows no row.
	/// </summary>
	[Fact]
	public void TheEndlessTunnelsCountRowSetsItsEnemiesAndThePriceReadyPays()
	{
		ToForest(() =>
		{
			foreach (Constants.UnlockId id in new[] { Constants.UnlockId.Merchant_Selling, Constants.UnlockId.unlock_cave,
				Constants.UnlockId.unlock_crystal_3, Constants.UnlockId.unlock_cave_dungeon }) PG.Unlock(id);
			PG.SubtractGold(PG.GetGold() - 975);
			GuiGlobals.Instance.ShowWorldMap();
		});
		Transform row = Town.Find("InfoTime");
		Harness.Click(Town.Find("DungeonButtons/dungeon00"));
		Assert.False(Shown(row));
		Harness.Click(Town.Find("BackButton"));
		Harness.Click(UI("Container_Menu/Container_Map/Panel_Mapscroll/WorldMap/cave00"));
		Transform tunnel = Town.Find("DungeonButtons/cave_dungeon01");
		Harness.Click(tunnel);

		Assert.True(Shown(row));
		Assert.Equal(new[] { "5", "1,000" }, new[] { Label(row, "Count/Label"), Label(tunnel, "Cost") });
		Harness.Click(row.Find("MoreArrow"));
		Assert.Equal(new[] { "6", "1,100" }, new[] { Label(row, "Count/Label"), Label(tunnel, "Cost") });
		Harness.Click(row.Find("LessArrow"));
		Harness.Click(row.Find("LessArrow"));
		Assert.Equal(new[] { "4", "900" }, new[] { Label(row, "Count/Label"), Label(tunnel, "Cost") });
		Begin(Prepare.Find("ReadyButton"));
		Assert.Equal(75, PG.GetGold());
		Assert.Equal(4, BattleManager.Instance.m_MaxEnemyNumber);
		Assert.Empty(EngineHost.Errors);
	}
	#endregion

	#region Battle
	/// <summary>
	/// The battle spawns the dungeon's three enemies, then its boss, to battle music; the archer companion shoots
	/// them and the pet walks along; each kill adds an exploration point and the boss two; the win ends
	/// the fight, and once the results close a day has passed on the map.
	/// </summary>
	[Fact]
	public void TheBattleSpawnsTheEnemiesThenTheBossAndAWinPassesADay()
	{
		ToForest(() =>
		{
			PG.IncreaseFlatStr(30);
			PG.AddActiveCompanion("archer00", null, 0);
			PG.AddPet("pet00");
			PG.Unlock(Constants.UnlockId.Merchant_Selling);
		});
		PreparePet(0);
		int points = PG._characterData.explorationPoints, day = PG.GetGameTime().Day;

		Enter(Prepare.Find("ReadyButton"));
		Assert.Equal(3, BattleManager.Instance.m_MaxEnemyNumber);
		Assert.Equal("battle", Harness.Active<MusicController>().musicSource.clip.name);
		FollowerScript[] followers = FollowerManager.Instance.m_Followers.ToArray();
		Assert.Equal(new[] { true, false, false }, followers.Select(f => Shown(f.transform)));
		Assert.Equal("archer00", followers[0].m_CharType);
		Assert.NotNull(Harness.Active<PetScript>());
		Harness.StepUntil(() => Harness.Active<ProjectileScript>() != null, "an arrow shot");
		FightToTheEnd();

		Assert.True(BattleManager.Instance.m_PlayerWon);
		Assert.Equal(4, BattleManager.Instance.m_enemyWaveCount);
		Assert.Equal(points + 3 + 2, PG._characterData.explorationPoints);
		Assert.Contains("wolf00", PG._seenEnemies);
		Assert.Subset(new HashSet<string> { "slime00", "bat00", "wolf00" }, new HashSet<string>(PG._seenEnemies));
		Assert.True(Harness.Active<PetScript>().transform.position.x > 500f);
		Harness.StepUntil(() => Shown(Puzzle("Panel/PaneTreasure")), "the chests");
		Harness.Click(Puzzle("Panel/PaneTreasure/ChestButton"));
		Harness.StepUntil(() => Shown(Puzzle("Panel/PaneRewards")), "the results");
		Harness.Click(Puzzle("Panel/PaneRewards/BackButton"));
		Harness.StepUntil(() => GuiGlobals.Instance.IsOnWorldMap(), "the world map");
		Assert.Equal(day + 1, PG.GetGameTime().Day);
		Assert.True(PG.HasBeatenDungeon("dungeon00"));
		Assert.Equal("menu", Harness.Active<MusicController>().musicSource.clip.name);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// A weakening buff takes its power off each enemy's health, down to 1, but not the boss's; the blue dragon comes
	/// with its aura; the hero swings at it; a lost fight shows the loss with no chest, brings nothing home, uses up the buff and leaves the dungeon
	/// unbeaten.
	/// </summary>
	[Fact]
	public void AWeakeningBuffAndALostFightAgainstTheDragon()
	{
		ToForest(() =>
		{
			PG.Unlock(Constants.UnlockId.Merchant_Selling);
			PG.Unlock(Constants.UnlockId.Unlock_Another_Forest_Dungeon);
			PG.AddItemToStorage("buff_fruit01", 1);
			PG.IncreaseFlatStr(5);
		});
		Harness.Click(Town.Find("DungeonButtons/dungeon01"));
		Pick(Prepare.Find("Buffs/Buff"), "Berry Cup");

		Begin(Prepare.Find("ReadyButton"));
		EnemyScript[] enemies = BattleObjectManager.Instance.m_EnemyQueue.ToArray();
		Assert.Equal(4, enemies.Length);
		Harness.Click(Puzzle("Panel/PaneTutorial/BackButton"));
		Harness.StepUntil(() => BattleManager.Instance.m_enemyWaveCount == 5, "the boss out of the pool", 3000);
		EnemyScript dragon = enemies.Single(e => e.m_Boss);
		Assert.Equal(120, dragon.m_MaxHealth);
		Assert.NotNull(dragon.transform.Find("DragonAura(Clone)"));
		Harness.StepUntil(() => Harness.Active<WeaponSpinner>() != null, "a swing of the hero's sword");
		Assert.All(enemies.Where(e => !e.m_Boss), e => Assert.Contains(e.m_MaxHealth, new[] { 1f, 15f }));
		FightToTheEnd();

		Assert.False(BattleManager.Instance.m_PlayerWon);
		Harness.StepUntil(() => Shown(Puzzle("Panel/PaneRewards")), "the results");
		Assert.False(Shown(Puzzle("Panel/PaneTreasure")));
		Assert.Equal("You Lost :(", Label(Puzzle("Panel/PaneRewards"), "Title"));
		Assert.Equal(0, PG.GetStoredItemQuantity("buff_fruit01"));
		Harness.Click(Puzzle("Panel/PaneRewards/BackButton"));
		Harness.StepUntil(() => GuiGlobals.Instance.IsOnWorldMap(), "the world map");
		Assert.False(PG.HasBeatenDungeon("dungeon01"));
		Assert.False(PG.IsQuestUnlocked(Constants.UnlockId.Unlock_Desert_Area));
		Assert.Empty(PG._storedItems);
		Assert.Empty(EngineHost.Errors);
	}
	#endregion

	#region Bag
	/// <summary>
	/// The bag's grid comes from Data/bags (bag01: a x2, a x3, a gold, a warp and a clear tile, two holes); the loot
	/// pieces are the dungeon's drops in their shape; a right click turns a piece; one dropped on the x2 tile counts twice,
	/// one that overlaps it is not placed, one on the gold tile turns into half its price in gold, one on the warp tile goes
	/// home at once; on the win the packed loot is stored (the first item obtained) and the gold paid.
	/// </summary>
	[Fact]
	public void LootIsPackedTurnedMultipliedAndTurnedToGoldInTheBag()
	{
		ToForest(() =>
		{
			PG.IncreaseFlatStr(30);
			PG.AddBag("bag01");
			PG.SetCurrentBag("bag01");
			Drops("dagger00", 600);
		});
		Enter(Town.Find("DungeonButtons/dungeon00"));
		InventoryScript bag = InventoryScript.Instance;
		Assert.Equal(new[] { 4, 4 }, new[] { bag.m_BagWidth, bag.m_BagHeight });
		Assert.Equal(Constants.GridTileType.eCountMultiplier, bag.m_Bag[0, 1].m_GridType);
		Assert.Equal(Constants.GridTileType.eConvertToGold50, bag.m_Bag[1, 0].m_GridType);
		Assert.Equal(3, bag.m_Bag[2, 2].m_MultiplierCount);
		Assert.Equal(Constants.GridTileType.eWarpBack, bag.m_Bag[2, 3].m_GridType);
		Assert.Equal(Constants.GridTileType.eClearAllIfOccupied, bag.m_Bag[3, 3].m_GridType);
		Assert.Equal(new[] { 1, 1 }, new[] { bag.m_Bag[0, 3].m_Occupied, bag.m_Bag[3, 0].m_Occupied });
		WaitForLoot(3);
		LootObject a = Row[0], b = Row[1], c = Row[2];
		Assert.Equal("dagger00", a.m_ItemID);
		Assert.Equal(new[] { "0,0", "1,0" }, a.m_ItemSpace.Select(p => p[0] + "," + p[1]));

		UICamera.Click(a.m_Pieces[0].gameObject, -2);
		Assert.Equal(new[] { "0,0", "0,1" }, a.m_ItemSpace.Select(p => p[0] + "," + p[1]));
		Drop(a, 0, 1);
		Assert.Contains(a, bag.m_InventoryItems);
		Assert.Equal(2, a.m_Multiplier);
		Drop(b, 0, 2);
		Assert.DoesNotContain(b, bag.m_InventoryItems);
		Assert.Equal(1, bag.m_Bag[0, 2].m_Occupied);
		Drop(b, 1, 0);
		Assert.True(b == null);
		Assert.Equal(20, bag.TallyGoldEarned());
		Assert.Equal(Constants.GridTileType.eNormal, bag.m_Bag[1, 0].m_GridType);
		Drop(c, 1, 3);
		Assert.True(c == null);
		Assert.Equal(new[] { "dagger00" }, bag.m_AllObjectsObtained);
		long gold = PG.GetGold();
		FightToTheEnd();

		Harness.StepUntil(() => Shown(Puzzle("Panel/PaneTreasure")), "the chests");
		Assert.Equal(3, PG.GetStoredItemQuantity("dagger00"));
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.Obtained_First_Item));
		Assert.Equal(gold + 20, PG.GetGold());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Covering every clear tile sends the whole bag home (a full bag); a consumable dropped on the tile beside the bag
	/// is used; a pet's button sends the bag's pieces of its kind home and comes back after its cooldown; a piece left in the
	/// row fades after the dungeon's decay time.
	/// </summary>
	[Fact]
	public void AFullBagAConsumableAPetAndAFadingPiece()
	{
		ToForest(() =>
		{
			PG.IncreaseFlatStr(30);
			PG.AddBag("bag01");
			PG.SetCurrentBag("bag01");
			PG.AddPet("pet02");
			PG.Unlock(Constants.UnlockId.Merchant_Selling);
			DungeonData dungeon = Drops("potion00", 6);
			dungeon.MinDropCount = 2;
			dungeon.MaxDropCount = 3;
		});
		PreparePet(0);
		Enter(Prepare.Find("ReadyButton"));
		InventoryScript bag = InventoryScript.Instance;
		WaitForLoot(4);
		LootObject[] pieces = Row.ToArray();

		Drop(pieces[0], 1, 1);
		Transform pet = UI("Container_Bottom/ContainerPuzzleMenu/PetPower1");
		Harness.Click(pet);
		Assert.Empty(bag.m_InventoryItems);
		Assert.Equal(new[] { "potion00" }, bag.m_AllObjectsObtained);
		Assert.False(pet.GetComponent<UIButton>().isEnabled);
		Drop(pieces[1], 1, 1);
		Drop(pieces[2], 3, 3);
		Assert.Empty(bag.m_InventoryItems);
		Assert.Equal(3, bag.m_AllObjectsObtained.Count);
		HeroScript.Instance.ChangeHealth(30);
		Drop(pieces[3], GameObject.Find("RemoveItemTile").transform.position);
		Assert.True(pieces[3] == null);
		Assert.Equal(new[] { "potion00" }, bag.ReturnAllUsedItems());
		Assert.Equal(90, HeroScript.Instance.m_Health);
		Assert.Equal(3, bag.m_AllObjectsObtained.Count);

		Harness.StepUntil(() => Row.Count > 0, "more loot", 3000);
		LootObject left = Row[0];
		Harness.StepUntil(() => left == null, "the piece faded", 7 * 60);
		Harness.StepUntil(() => pet.GetComponent<UIButton>().isEnabled, "the pet back", 16 * 60);
		Assert.Empty(EngineHost.Errors);
	}
	#endregion

	#region Results
	/// <summary>
	/// After a win the chest gives the dungeon's special drop, the results list what was packed, and closing them unlocks
	/// the next dungeon and autosaves; the next win's chest gives equipment found before instead (its rewards once), the special drop only once.
	/// </summary>
	[Fact]
	public void TheChestGivesTheSpecialDropOnceAndClosingUnlocksTheNextDungeonAndSaves()
	{
		string dir = ToForest(() =>
		{
			PG.IncreaseFlatStr(30);
			PG.Unlock(Constants.UnlockId.First_Time_Shop);
			Drops("dagger00", 600);
		});
		Enter(Town.Find("DungeonButtons/dungeon00"));
		WaitForLoot(1);
		Drop(Row[0], 1, 1);
		FightToTheEnd();
		Harness.StepUntil(() => Shown(Puzzle("Panel/PaneTreasure")), "the chests");
		Harness.Click(Puzzle("Panel/PaneTreasure/ChestButton"));
		Assert.False(Puzzle("Panel/PaneTreasure/ChestButton").GetComponent<UIButton>().isEnabled);
		Assert.False(Shown(Puzzle("Panel/PaneTreasure/ChestButton2")));
		Harness.StepUntil(() => Shown(Puzzle("Panel/PaneRewards")), "the results");

		Transform rewards = Puzzle("Panel/PaneRewards");
		Assert.Equal("Completion Rewards", Label(rewards, "Title"));
		Assert.StartsWith("[FFD035]Treasure Reward[-]\nx[B7FFC1]1[-] Round Shield\n", Label(rewards, "Panel_PuzzleRewardsScrollview/Label"));
		Assert.Contains("[ffcc00]Items Obtained:[-]\n - x[B7FFC1]1[-] Short Knife", Label(rewards, "Panel_PuzzleRewardsScrollview/Label"));
		Assert.Equal(1, PG.GetStoredItemQuantity("shield00"));
		Assert.Equal(1, PG.GetStoredItemQuantity("dagger00"));
		Assert.False(File.Exists(Path.Combine(dir, "Data", "SaveData", "_SaveFile_0")));
		Harness.Click(rewards.Find("BackButton"));
		Assert.True(PG.IsQuestUnlocked(Constants.UnlockId.Unlock_Another_Forest_Dungeon));
		Assert.True(File.Exists(Path.Combine(dir, "Data", "SaveData", "_SaveFile_0")));
		Assert.Null(PG.GetCurrentDungeonId());
		Harness.StepUntil(() => GuiGlobals.Instance.IsOnWorldMap(), "the world map");

		Harness.Click(UI("Container_Menu/Container_Map/Panel_Mapscroll/WorldMap/forest00"));
		Assert.Equal(2, Town.Find("DungeonButtons").childCount);
		Enter(Town.Find("DungeonButtons/dungeon00"));
		FightToTheEnd();
		Harness.StepUntil(() => Shown(Puzzle("Panel/PaneTreasure")), "the chests");
		Harness.Click(Puzzle("Panel/PaneTreasure/ChestButton"));
		Harness.StepUntil(() => Shown(Puzzle("Panel/PaneRewards")), "the results");
		string text = Label(rewards, "Panel_PuzzleRewardsScrollview/Label");
		Assert.Equal(1, PG.GetStoredItemQuantity("shield00"));
		Assert.Single(Regex.Matches(text, "Treasure Reward"));
		Assert.Equal(1 + int.Parse(Regex.Match(text, @"x\[B7FFC1\](\d+)\[-\] Short Knife").Groups[1].Value), PG.GetStoredItemQuantity("dagger00"));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Escaping, by the back button a ninja companion brings, keeps what was packed but skips the chests, beats
	/// nothing and unlocks nothing; without a ninja there is no such button.
	/// </summary>
	[Fact]
	public void AnEscapeKeepsThePackedLootButUnlocksNothing()
	{
		ToForest(() =>
		{
			PG.Unlock(Constants.UnlockId.First_Time_Shop);
			PG.AddActiveCompanion("ninja00", null, 0);
			Drops("dagger00", 600);
		});
		Enter(Town.Find("DungeonButtons/dungeon00"));
		Assert.True(Shown(Puzzle("BackButton")));
		WaitForLoot(1);
		Drop(Row[0], 1, 1);
		Harness.Click(Puzzle("BackButton"));
		Assert.True(BattleManager.Instance.m_BattleEnded);
		Assert.False(Shown(Puzzle("BackButton")));
		Harness.StepUntil(() => Shown(Puzzle("Panel/PaneRewards")), "the results");
		Assert.False(Shown(Puzzle("Panel/PaneTreasure")));
		Assert.Equal(1, PG.GetStoredItemQuantity("dagger00"));
		Harness.Click(Puzzle("Panel/PaneRewards/BackButton"));
		Harness.StepUntil(() => GuiGlobals.Instance.IsOnWorldMap(), "the world map");
		Assert.False(PG.HasBeatenDungeon("dungeon00"));
		Assert.False(PG.IsQuestUnlocked(Constants.UnlockId.Unlock_Another_Forest_Dungeon));

		Harness.Click(UI("Container_Menu/Container_Map/Panel_Mapscroll/WorldMap/forest00"));
		PG.RemoveActiveCompanion("ninja00");
		Enter(Town.Find("DungeonButtons/dungeon00"));
		Assert.False(Shown(Puzzle("BackButton")));
		Assert.Empty(EngineHost.Errors);
	}
	#endregion
}
