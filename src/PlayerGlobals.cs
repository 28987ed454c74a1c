using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// The player's whole game state, reached through Instance. A plain class: the save file is this
/// object written as JSON, so every saved value is a public field under the name the code reads,
/// and anything that must not be saved is private or static. The constructor does nothing; Init
/// starts a fresh game. It holds the object and its save file, gold, the loan and prices, storage
/// and owned things, quests and unlocks, the calendar, and the game mode and tutorials; the
/// character and companions, training and affinity, hero missions, gifts and managers; the
/// storefronts, fixtures, display items and customers' rates; the day's sales; dungeons and
/// battle; badges, stats and achievements.
/// </summary>
public class PlayerGlobals
{
	#region Constants

	private const int Start_Gold = 1000;
	private const string Default_Bag = "bag00";
	private const string Default_Outfit = "Self_Clothing_U_00";

	private const int Months_Per_Year = 12;
	private const int Weeks_Per_Month = 4;
	private const int Days_Per_Week = 7;
	private const int Days_Per_Month = Weeks_Per_Month * Days_Per_Week;

	private const int Call_Cost = 100;
	private const int Polish_Cost = 50;
	private const int Wave_Cost = 500;
	private const int Wave_Unlock_Sales = 10;
	private const int Pollster_Sales = 10;
	private const int Expansion_Cost_Per_Level = 1000;
	private const int Expansion_Delay = 2;
	private const int Friend_Slot_Cost = 5000;

	private const int Bulk_Bin_Stock = 5;
	private const float Default_Bin_Sell_Percent = 0.5f;
	private const float Min_Bin_Sell_Percent = 0.05f;
	private const float Max_Bin_Sell_Percent = 1f;

	private const float Day_Length = 60f;
	private const int Special_Event_Chance = 25;
	private const int Special_Event_Percent = 25;
	private const int Influx_Customers = 10;
	private const int Treasure_Multiplier = 2;
	private const int Instant_Growth_Days = 1;

	private const string Save_File_Name = "_SaveFile_";

	private const int Max_Character_Level = 30;
	private const int Base_Character_HP = 100;
	private const int HP_Per_Level = 10;
	private const int Max_Companion_Level = 10;
	private const int Cheat_Class_Affinity = 20;
	private const int Virtuoso_Contests = 3;

	private const float Character_Interval = 4f;
	private const int Wave_Characters = 5;
	private const int Buy_Rate = 40;
	private const int Purchase_Rate = 60;
	private const int Special_Character_Rate = 20;
	private const int Quest_Rate = 30;
	private const int Gift_Rate = 20;
	private const int Max_Sell_Percent = 100;
	private const float Dirt_Tolerance = 50f;
	private const float Polish_Rate = 25f;
	private const float Polish_Decay = 0.0005f;
	private const float Polish_Flat_Bonus = 10f;
	private const float Polish_Percent_Bonus = 0.1f;
	private const float Crafted_Percent_Bonus = 0.25f;
	private const float Last_Minute_Daytime = 0.85f;
	private const float Slot_Slowdown_Rate = 2f;
	private const int Equip_Drop_Rate = 60;
	private const int Ingredient_Drop_Rate = 50;

	private static readonly int[] Sell_Total_Achievements = { 1, 15, 40, 60, 95, 150, 225, 300, 400 };
	private static readonly string[] Skill_Names = { "Toolmaking", "Alchemy", "Capturing", "Magic", "Hunting", "Healing", "Bartending", "Gathering", "Sewing", "Cooking", "Jewelcrafting" };

	#endregion

	#region Saved state

	// Gold and the loan
	public long _gold;
	public int _loanPaid;

	// Storage and owned things
	public Dictionary<string, int> _storedItems;
	public Dictionary<string, int> _bulkBinItems;
	public float _binSellPercent;
	public bool _isBulkBinOn;
	public List<string> _ownedRecipes;
	public List<string> _ownedOutfits;
	public List<string> _ownedPets;
	public List<string> _ownedDecorations;
	public List<string> _ownedBags;
	public string _currentBag;

	// Quests and unlocks
	public List<Constants.UnlockId> _unlockedQuests;
	public List<string> _unlockedClasses;
	/// <summary>
	/// From 1 even before Init: the stats page reads it as Main loads, for the chapter page it fills.
	/// </summary>
	public int _chapter = 1;

	// Calendar
	public GameTimeObject _gameTime;
	public string _specialEventKey;
	public List<string> _completedContests;

	// Mode, tutorials and warnings
	public Constants.GameMode _gameMode;
	public List<string> _tutorialsSeen;
	public List<string> _choices;
	public bool _seenCalendarTip;
	public bool _seenFirstAdjustWarning;
	public bool _seenFirstDungeonTutorial;
	public bool _seenFurnishWarning;
	public int _firstShopTutorial;

	// Character, training and companions
	public CharacterBaseData _characterData;
	public int _characterLevel;
	public int _strExp, _defExp, _charmExp, _goldExp;
	public int _totalLevelsTrained;
	public int _totalTimesTrained;
	public bool _hideHair;
	public int _friendSlots;
	public Dictionary<string, int> _companionLevels;
	public Dictionary<string, float> _affinityPoints;
	/// <summary>Per hero class name: the affinity earned from items sold to that class.</summary>
	public Dictionary<string, int> _classAffinity;
	/// <summary>Absolute day of the last affinity-point hangout; -1 before the first.</summary>
	public int _lastPointDay;
	public List<HeroMissionObject> _heroMissions;
	public List<GiftDataObject> _listGifts;
	public List<string> _unlockedManagers;

	// The weekly affinity mission
	public string _affinityEventKey;
	public int _thisWeeksAffinityValue;
	public int _affinityEventStart;

	// Storefronts and fixtures
	public int _level;
	public List<WorldDataObject> _listWorldShelves;
	public string _currentWorld;
	public List<ShelfStruct> _shelvesInStorage;
	public Dictionary<string, int> _globalSkills;
	public Dictionary<string, int> _fixturesBought;
	public int _seenShelves, _seenDecor, _seenSpecial;

	// Items sold
	public int _totalSold;
	public Dictionary<string, int> _soldPerCategory;

	// Dungeons
	public string _currentDungeonId;
	public string _dungeonItem;
	public List<string> _itemsBrought;
	public List<string> _unlockedDungeons;
	public List<string> _droppableItems;
	public List<string> _seenEnemies;

	// Counters
	public int _enemiesKilled;
	public int _lootObtained;
	public int _seedsPlanted;
	public int _customersPoked;
	public Dictionary<string, int> _clickablesClicked;

	#endregion

	#region Unsaved state

	/// <summary>
	/// The slot that ForceSaveData writes; kept through Init and loads, which set it themselves.
	/// </summary>
	private int _saveSlot;

	/// <summary>
	/// The save file's JSON: public fields included, enums by name.
	/// </summary>
	private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

	private string _cutsceneCompanionId;
	private int _bonusGiftRate;
	private int _bonusSpecialRate;
	// Unity objects and the day's lists live only while the game runs.
	private List<ShelfItemObject> _displayItems = new List<ShelfItemObject>();
	private List<string> _heroesOnScreen = new List<string>();
	private List<SessionItemStruct> _sessionItems = new List<SessionItemStruct>();

	#endregion

	#region Singleton

	private static PlayerGlobals instance;

	/// <summary>
	/// Creates the instance lazily; Init must run once before the state is used.
	/// </summary>
	public static PlayerGlobals Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PlayerGlobals();
			}
			return instance;
		}
	}

	/// <summary>
	/// Does nothing, so a save file can be read into a spare object without touching the game.
	/// </summary>
	public PlayerGlobals()
	{
	}

	/// <summary>
	/// Resets the whole state to a fresh game: starting gold, the default bag and outfit, the first
	/// day, Story mode and no weekly mission.
	/// </summary>
	public void Init()
	{
		_gold = Start_Gold;
		_loanPaid = 0;

		_storedItems = new Dictionary<string, int>();
		_bulkBinItems = new Dictionary<string, int>();
		_binSellPercent = Default_Bin_Sell_Percent;
		_isBulkBinOn = false;
		_ownedRecipes = new List<string>();
		_ownedOutfits = new List<string> { Default_Outfit };
		_ownedPets = new List<string>();
		_ownedDecorations = new List<string>();
		_ownedBags = new List<string> { Default_Bag };
		_currentBag = Default_Bag;

		_unlockedQuests = new List<Constants.UnlockId>();
		_unlockedClasses = new List<string>();
		_chapter = 1;

		_gameTime = new GameTimeObject(0, 0, 0);
		_specialEventKey = null;
		_completedContests = new List<string>();

		_gameMode = Constants.GameMode.Story;
		_tutorialsSeen = new List<string>();
		_choices = new List<string>();
		ResetAllWarnings();

		_characterData = new CharacterBaseData();
		_characterData.Reset();
		_characterLevel = 1;
		_strExp = 0;
		_defExp = 0;
		_charmExp = 0;
		_goldExp = 0;
		_totalLevelsTrained = 0;
		_totalTimesTrained = 0;
		_hideHair = false;
		_friendSlots = 1;
		_companionLevels = new Dictionary<string, int>();
		_affinityPoints = new Dictionary<string, float>();
		_classAffinity = new Dictionary<string, int>();
		_lastPointDay = -1;
		_heroMissions = new List<HeroMissionObject>();
		_listGifts = new List<GiftDataObject>();
		_unlockedManagers = new List<string>();

		_affinityEventKey = null;
		_thisWeeksAffinityValue = 0;
		_affinityEventStart = 0;
		// The weekly mission's challenge on the calendar belongs to the game that set it.
		DataGlobals.Instance.GetCalendarEvents().RemoveAll(ev => ev is ChallengeEventStruct);

		_level = 1;
		_listWorldShelves = new List<WorldDataObject>();
		_currentWorld = null;
		_shelvesInStorage = new List<ShelfStruct>();
		_globalSkills = new Dictionary<string, int>();
		_fixturesBought = new Dictionary<string, int>();
		_seenShelves = 0;
		_seenDecor = 0;
		_seenSpecial = 0;

		_totalSold = 0;
		_soldPerCategory = new Dictionary<string, int>();

		_currentDungeonId = null;
		_dungeonItem = null;
		_itemsBrought = new List<string>();
		_unlockedDungeons = new List<string>();
		_droppableItems = new List<string>();
		_seenEnemies = new List<string>();

		_enemiesKilled = 0;
		_lootObtained = 0;
		_seedsPlanted = 0;
		_customersPoked = 0;
		_clickablesClicked = new Dictionary<string, int>();

		_cutsceneCompanionId = null;
		_bonusGiftRate = 0;
		_bonusSpecialRate = 0;
		_displayItems.Clear();
		_heroesOnScreen.Clear();
		_sessionItems.Clear();
	}

	#endregion

	#region Saving and loading

	public int GetSaveSlotNumber()
	{
		return _saveSlot;
	}

	public void SetSaveSlotNumber(int slot)
	{
		_saveSlot = slot;
	}

	/// <summary>
	/// Writes the game to the chosen slot.
	/// </summary>
	public void ForceSaveData()
	{
		_WriteSaveFile(_saveSlot);
	}

	/// <summary>
	/// Writes the game to the autosave, slot 0, leaving the chosen slot as it is.
	/// </summary>
	public void AutoSaveExternal()
	{
		_WriteSaveFile(0);
	}

	/// <summary>
	/// Keeps the open shop in its storefront's record, which the next save writes. n is not used:
	/// every caller passes 0 or nothing. Nothing happens outside a shop.
	/// </summary>
	public void SaveShopData(int n = 0)
	{
		_StoreCurrentWorld();
	}

	/// <summary>
	/// Loads a save file and continues that game on the world map.
	/// </summary>
	public void LoadSaveData(string path, int slot)
	{
		_LoadSaveFile(path, slot);
		_ContinueLoadedGame();
	}

	/// <summary>
	/// As LoadSaveData, but the game goes on in Easy mode (the retry after a game over).
	/// </summary>
	public void LoadSaveDataSwitchEasy(string path, int slot)
	{
		_LoadSaveFile(path, slot);
		SetGameMode(Constants.GameMode.Easy);
		_ContinueLoadedGame();
	}

	/// <summary>
	/// The summary a slot button shows (name, in-game date, look), read from the slot's file; null
	/// when the slot has no save.
	/// </summary>
	public PlayerSaveData BorrowSavedData(int slot)
	{
		string path = _GetSavePath(slot);
		if (!File.Exists(path))
		{
			return null;
		}
		string json = _ReadSaveFile(path);
		if (json == null)
		{
			return null;
		}
		PlayerGlobals saved = JsonSerializer.Deserialize<PlayerGlobals>(json, _jsonOptions);
		CharacterBaseData look = saved._characterData;
		string date = string.Format("Yr{0} {1} {2}", saved._gameTime.Year + 1, Constants.GetMonthName(saved._gameTime.Month), saved._gameTime.Day + 1);
		return new PlayerSaveData(look.name, date, look.skinId, look.hairId, look.hairColorId, look.clothingId);
	}

	/// <summary>
	/// Deletes a slot's file.
	/// </summary>
	public void ForceDeleteFile(int slot)
	{
		string path = _GetSavePath(slot);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	/// <summary>
	/// The folder the save list reads: a sub-folder per Steam account when Steam Cloud is on.
	/// </summary>
	private string _GetSaveFolder()
	{
		if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
		{
			return string.Format("{0}/SaveData/{1}/", Application.dataPath, HelperGlobals.Instance.GetSteamIdInt());
		}
		return string.Format("{0}/SaveData/", Application.dataPath);
	}

	private string _GetSavePath(int slot)
	{
		return _GetSaveFolder() + Save_File_Name + slot;
	}

	/// <summary>
	/// The first line is a key and the rest the encoded JSON. Readers trim the key's characters off
	/// the front of the rest and put back a lost '{', so the key holds neither of its first two
	/// characters.
	/// </summary>
	private void _WriteSaveFile(int slot)
	{
		Directory.CreateDirectory(_GetSaveFolder());
		string body = HelperGlobals.Instance.SimpleEncryptDecrypt(JsonSerializer.Serialize(this, _jsonOptions));
		string key = (Save_File_Name + slot).Replace(body[0].ToString(), string.Empty).Replace(body[1].ToString(), string.Empty);
		File.WriteAllText(_GetSavePath(slot), key + "\n" + body);
	}

	/// <summary>
	/// The JSON of a save file, decoded as the title screen reads it; null when its key is empty.
	/// </summary>
	private string _ReadSaveFile(string path)
	{
		StreamReader reader = new StreamReader(path);
		string key = reader.ReadLine();
		string line = reader.ReadToEnd();
		reader.Close();
		if (key == null || key == string.Empty)
		{
			return null;
		}
		line = HelperGlobals.Instance.SimpleEncryptDecrypt(line.TrimStart(key.ToCharArray()));
		if (line[0] != '{')
		{
			line = "{" + line;
		}
		return line;
	}

	/// <summary>
	/// Starts a fresh state and takes every saved field from the file, so the unsaved state is that
	/// of a new game.
	/// </summary>
	private void _LoadSaveFile(string path, int slot)
	{
		PlayerGlobals saved = JsonSerializer.Deserialize<PlayerGlobals>(_ReadSaveFile(path), _jsonOptions);
		Init();
		foreach (FieldInfo field in typeof(PlayerGlobals).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			field.SetValue(this, field.GetValue(saved));
		}
		_saveSlot = slot;
	}

	/// <summary>
	/// After a load: the known characters go back in the customers' bag, the files window closes
	/// and the world map opens with the loaded gold and date.
	/// </summary>
	private void _ContinueLoadedGame()
	{
		foreach (string id in _unlockedClasses)
		{
			DataGlobals.Instance.ForceAddToKeyList(id);
		}
		GuiGlobals.Instance.HideGameFiles();
		GuiGlobals.Instance.ShowWorldMap();
		GuiGlobals.Instance.UpdateGold(_gold, 0);
		GuiGlobals.Instance.UpdateDateDisplay();
	}

	#endregion

	#region Gold, loan and prices

	public long GetGold()
	{
		return _gold;
	}

	public bool HasEnoughGold(long amount)
	{
		return _gold >= amount;
	}

	public void AddGold(int amount)
	{
		_gold += amount;
		GuiGlobals.Instance.UpdateGold(_gold, amount);
	}

	/// <summary>
	/// Pays amount if there is enough gold; false and no change otherwise. showChange shows the
	/// amount floating by the gold label.
	/// </summary>
	public bool SubtractGold(long amount, bool showChange = true)
	{
		if (!HasEnoughGold(amount))
		{
			return false;
		}
		_gold -= amount;
		GuiGlobals.Instance.UpdateGold(_gold, showChange ? (int)-amount : 0);
		return true;
	}

	/// <summary>
	/// Pays amount of the student loan from gold; false and no change when the gold is short.
	/// </summary>
	public bool PayLoan(int amount)
	{
		if (!SubtractGold(amount))
		{
			return false;
		}
		_loanPaid += amount;
		return true;
	}

	/// <summary>
	/// What is left of the student loan, never below 0.
	/// </summary>
	public int GetOwedAmount()
	{
		return Mathf.Max(0, DataGlobals.Instance.GetStudentLoan() - _loanPaid);
	}

	public int GetCallCost() { return Call_Cost; }
	public int GetPolishCost() { return Polish_Cost; }
	public int GetWaveCost() { return Wave_Cost; }

	/// <summary>
	/// The action cooldowns' reductions (seconds) and the call cooldown's divisor: none without
	/// bonuses.
	/// </summary>
	public float GetCustomerCallDecrease() { return 0f; }
	public float GetCustomerCallDividend() { return 1f; }
	public float GetWaveActionRateDecrease() { return 0f; }
	public float GetPolishActionRateDecrease() { return 0f; }

	/// <summary>
	/// A happy customer's tip: none without bonuses.
	/// </summary>
	public int GetFlatTip() { return 0; }

	/// <summary>
	/// Expanding grows with the shop: its level times 1000.
	/// </summary>
	public int GetExpansionCost()
	{
		return GuiGlobals.Instance.GetCurrentWorldLevel() * Expansion_Cost_Per_Level;
	}

	/// <summary>
	/// Each companion slot costs more than the last: 5000 times the slots already open.
	/// </summary>
	public int GetFriendSlotCost()
	{
		return GetUnlockedFriendCount() * Friend_Slot_Cost;
	}

	public int GetLevelTrainingCost()
	{
		return DataGlobals.Instance.GetTrainingCost(GetCharacterLevel());
	}

	public int GetCompanionTrainingCost(string heroId)
	{
		return DataGlobals.Instance.GetTrainingCost(GetCompanionLevel(heroId));
	}

	public int GetUpdatedCraftCost(int baseCost) { return baseCost; }
	public int GetUpdatedFixtureCost(int baseCost) { return baseCost; }
	public int GetUpdatedFixtureUpgradeCost(int baseCost) { return baseCost; }
	public int GetUpdatedStorefrontCost(int baseCost) { return baseCost; }

	/// <summary>
	/// The merchant's price, less today's merchant sale.
	/// </summary>
	public int GetUpdatedMerchStoreCost(int baseCost)
	{
		return baseCost - baseCost * CheckSpecialEventPrices("merchant_sale") / 100;
	}

	/// <summary>
	/// A dungeon's entry, less today's dungeon discount; nothing on a free dungeon day.
	/// </summary>
	public int GetUpdatedDungeonCost(int baseCost)
	{
		int percentOff = CheckSpecialEventPrices("dungeon_discount") + CheckSpecialEventPrices("dungeon_free");
		return baseCost - baseCost * percentOff / 100;
	}

	#endregion

	#region Storage and owned things

	/// <summary>
	/// Adds qty of an item to storage; false for an id that is not an item. The first item stored
	/// opens the inventory, and five of one (the most a bin customer buys at once) the bulk bin. The
	/// first seed obtained marks the "obtained_first_seed" tutorial, which opens the neighbour farm.
	/// </summary>
	public bool AddItemToStorage(string id, int qty = 1)
	{
		if (id == null || DataGlobals.Instance.GetEquipmentById(id) == null)
		{
			return false;
		}
		if (Unlock(Constants.UnlockId.Salvage_Equipment))
		{
			_RefreshOpenShop();
		}
		if (_AddCount(_storedItems, id, qty) >= Bulk_Bin_Stock && Unlock(Constants.UnlockId.Unlock_Bulk_Bin))
		{
			// On, as a shop loaded with no saved preference turns it on.
			ToggleBulkBin(true);
			_RefreshOpenShop();
		}
		if (DataGlobals.Instance.GetEquipmentById(id).secondary_category == "seed")
		{
			CompleteTutorial("obtained_first_seed");
		}
		return true;
	}

	/// <summary>
	/// Takes qty of an item out of storage; false and no change when there are fewer.
	/// </summary>
	public bool RemoveItemFromStorage(string id, int qty)
	{
		return _TakeCount(_storedItems, id, qty);
	}

	public int GetStoredItemQuantity(string id)
	{
		return _GetCount(_storedItems, id);
	}

	public int GetStoredItemAmount(string id)
	{
		return GetStoredItemQuantity(id);
	}

	/// <summary>
	/// The ids in storage (a new list).
	/// </summary>
	public List<string> GetStoredItems()
	{
		return new List<string>(_storedItems.Keys);
	}

	/// <summary>
	/// A crop's yield goes to storage; countAsHarvest is false for seeds given back with it.
	/// </summary>
	public void AddHarvestToStorage(string id, int qty, bool countAsHarvest = true)
	{
		AddItemToStorage(id, qty);
	}

	/// <summary>
	/// Crop bonuses: extra yield, extra seeds, days off the growth, the chance a dry crop lives and
	/// the seed chance. None without bonuses.
	/// </summary>
	public int GetAdditionalHarvest() { return 0; }
	public int GetAdditionalSeeds() { return 0; }
	public int GetFasterPlantBonus() { return 0; }
	public int GetExtendedPlantLiferate() { return 0; }
	public int GetUpdatedSeedChancePercent(int basePercent) { return basePercent; }

	/// <summary>
	/// Whether storage holds a recipe's ingredients for count crafts.
	/// </summary>
	public bool HasCraftIngredients(string recipeId, int count)
	{
		foreach (KeyValuePair<string, int> ingredient in DataGlobals.Instance.GetRecipeData(recipeId).GetIngredientTable())
		{
			if (GetStoredItemQuantity(ingredient.Key) < ingredient.Value * count)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Crafts count items: one base item each, the ingredients and the craft cost are used up and
	/// the results go to storage. False, using nothing, when anything is short.
	/// </summary>
	public bool TryCraftItem(string recipeId, int count)
	{
		RecipeData recipe = DataGlobals.Instance.GetRecipeData(recipeId);
		long cost = (long)GetUpdatedCraftCost(recipe.GetCost()) * count;
		if (count <= 0 || GetStoredItemQuantity(recipe.base_item) < count || !HasCraftIngredients(recipeId, count) || !HasEnoughGold(cost))
		{
			return false;
		}
		SubtractGold(cost);
		RemoveItemFromStorage(recipe.base_item, count);
		foreach (KeyValuePair<string, int> ingredient in recipe.GetIngredientTable())
		{
			RemoveItemFromStorage(ingredient.Key, ingredient.Value * count);
		}
		AddItemToStorage(recipe.GetResultEquipmentId(), count);
		return true;
	}

	#region Bulk bin

	public bool IsBulkBinOn()
	{
		return _isBulkBinOn;
	}

	public void ToggleBulkBin(bool on)
	{
		_isBulkBinOn = on;
	}

	/// <summary>
	/// Moves up to qty of an item from storage into the bin.
	/// </summary>
	public void AddBinItems(string id, int qty)
	{
		int moved = Mathf.Clamp(qty, 0, GetStoredItemQuantity(id));
		if (moved <= 0)
		{
			return;
		}
		RemoveItemFromStorage(id, moved);
		_AddCount(_bulkBinItems, id, moved);
	}

	/// <summary>
	/// Takes qty of an item out of the bin (sold, or on its way back to storage); false and no
	/// change when there are fewer.
	/// </summary>
	public bool RemoveBinItems(string id, int qty)
	{
		return _TakeCount(_bulkBinItems, id, qty);
	}

	/// <summary>
	/// Empties the bin into storage.
	/// </summary>
	public void ReturnAllBinItems()
	{
		foreach (KeyValuePair<string, int> item in _bulkBinItems)
		{
			AddItemToStorage(item.Key, item.Value);
		}
		_bulkBinItems.Clear();
	}

	public int GetBulkBinItemQuantity(string id)
	{
		return _GetCount(_bulkBinItems, id);
	}

	/// <summary>
	/// The bin's contents, id to quantity (the live table).
	/// </summary>
	public Dictionary<string, int> GetBulkBinItems()
	{
		return _bulkBinItems;
	}

	/// <summary>
	/// The ids in the bin (a new list).
	/// </summary>
	public List<string> GetBinItems()
	{
		return new List<string>(_bulkBinItems.Keys);
	}

	public int GetBulkBinItemsTotalCount()
	{
		int total = 0;
		foreach (int qty in _bulkBinItems.Values)
		{
			total += qty;
		}
		return total;
	}

	public bool IsBulkBinEmpty()
	{
		return _bulkBinItems.Count == 0;
	}

	/// <summary>
	/// A random id from the bin; null when it is empty.
	/// </summary>
	public string GetRandomBinItem()
	{
		if (_bulkBinItems.Count == 0)
		{
			return null;
		}
		return GetBinItems()[Random.Range(0, _bulkBinItems.Count)];
	}

	/// <summary>
	/// The bin's price as a share of the items' cost, from 0.05 to 1.
	/// </summary>
	public float GetBinSellPercent()
	{
		return _binSellPercent;
	}

	public void SetBinSellPercentBy(float delta)
	{
		_binSellPercent = Mathf.Clamp(_binSellPercent + delta, Min_Bin_Sell_Percent, Max_Bin_Sell_Percent);
	}

	/// <summary>
	/// The lowest bin price plebians take: any the bin allows.
	/// </summary>
	public float GetPlebianDiscountTolerance()
	{
		return Min_Bin_Sell_Percent;
	}

	#endregion

	#region Recipes, outfits, pets, decorations and bags

	public bool AddRecipe(string recipeId) { return _AddOwned(_ownedRecipes, recipeId); }
	public bool DoesRecipeExist(string recipeId) { return _ownedRecipes.Contains(recipeId); }
	public List<string> GetOwnedRecipes() { return _ownedRecipes; }

	/// <summary>
	/// A new outfit, besides the one the player starts in, opens the closet.
	/// </summary>
	public bool AddOutfit(string outfitId)
	{
		if (!_AddOwned(_ownedOutfits, outfitId))
		{
			return false;
		}
		if (Unlock(Constants.UnlockId.Unlock_Closet))
		{
			_RefreshOpenShop();
		}
		return true;
	}

	public bool DoesOutfitExist(string outfitId) { return _ownedOutfits.Contains(outfitId); }
	public List<string> GetOwnedOutfits() { return _ownedOutfits; }

	/// <summary>
	/// A pet adopted opens the pets (their slots in a dungeon's preparation, their collection).
	/// </summary>
	public void AddPet(string petId)
	{
		_AddOwned(_ownedPets, petId);
		if (Unlock(Constants.UnlockId.Pet_Adoptions))
		{
			_RefreshOpenShop();
		}
	}

	/// <summary>
	/// An unlock that adds a bottom-menu button or the bin shows it at once in an open shop; a shop
	/// shows it anyway when it loads.
	/// </summary>
	private void _RefreshOpenShop()
	{
		if (GuiGlobals.Instance.IsWorldStarted())
		{
			GuiGlobals.Instance.RefreshBottomPanel();
		}
	}

	public bool DoesPetExist(string petId) { return _ownedPets.Contains(petId); }
	public List<string> GetOwnedPets() { return _ownedPets; }

	/// <summary>
	/// Owning a decoration twice changes nothing: every default shop style adds its pieces again.
	/// </summary>
	public void AddDecoration(string decorId) { _AddOwned(_ownedDecorations, decorId); }
	public bool DoesDecorationExist(string decorId) { return _ownedDecorations.Contains(decorId); }
	public List<string> GetOwnedDecorations() { return _ownedDecorations; }

	public bool AddBag(string bagId) { return _AddOwned(_ownedBags, bagId); }
	public bool DoesBagExist(string bagId) { return _ownedBags.Contains(bagId); }
	public List<string> GetOwnedBags() { return _ownedBags; }

	/// <summary>
	/// The bag taken into dungeons (a bags and products key).
	/// </summary>
	public string GetCurrentBag()
	{
		return _currentBag;
	}

	public void SetCurrentBag(string bagId)
	{
		_currentBag = bagId;
	}

	/// <summary>
	/// The belt slots the current bag adds.
	/// </summary>
	public int _GetBagBeltBonus()
	{
		return DataGlobals.Instance.GetBagData(_currentBag).m_BeltSize;
	}

	/// <summary>
	/// Adds id to an owned list; false when it is already there.
	/// </summary>
	private bool _AddOwned(List<string> owned, string id)
	{
		if (owned.Contains(id))
		{
			return false;
		}
		owned.Add(id);
		return true;
	}

	/// <summary>
	/// The count a table holds for id; 0 when it has none.
	/// </summary>
	private int _GetCount(Dictionary<string, int> table, string id)
	{
		int count;
		return table.TryGetValue(id, out count) ? count : 0;
	}

	/// <summary>
	/// Adds qty to id's count in a table and returns the new count.
	/// </summary>
	private int _AddCount(Dictionary<string, int> table, string id, int qty)
	{
		int count = _GetCount(table, id) + qty;
		table[id] = count;
		return count;
	}

	/// <summary>
	/// Takes qty off id's count in a table, dropping the entry at 0; false and no change when it
	/// holds fewer.
	/// </summary>
	private bool _TakeCount(Dictionary<string, int> table, string id, int qty)
	{
		int count = _GetCount(table, id);
		if (count < qty)
		{
			return false;
		}
		if (count == qty)
		{
			table.Remove(id);
		}
		else
		{
			table[id] = count - qty;
		}
		return true;
	}

	#endregion

	#endregion

	#region Quests and unlocks

	/// <summary>
	/// Whether a quest is done. None (no requirement) and Show are always done; NotFound never is.
	/// </summary>
	public bool IsQuestUnlocked(Constants.UnlockId id)
	{
		if (id == Constants.UnlockId.None || id == Constants.UnlockId.Show || id == Constants.UnlockId.ShowByDefault)
		{
			return true;
		}
		return _unlockedQuests.Contains(id);
	}

	/// <summary>
	/// Completes a quest and reveals it: its popup (which grants its first reward) or its
	/// conversation, told with faceSprite's face when one is given. True only the first time.
	/// </summary>
	public bool Unlock(Constants.UnlockId id, string faceSprite = null)
	{
		if (id == Constants.UnlockId.NotFound || IsQuestUnlocked(id))
		{
			return false;
		}
		_unlockedQuests.Add(id);

		UnlockData data = DataGlobals.Instance.GetUnlockData(id);
		if (data == null)
		{
			return true;
		}
		if (data.type == Constants.RevealMessageType.Conversation)
		{
			ConversationData conversation = DataGlobals.Instance.GetCoversationData(data.text_id);
			if (conversation != null)
			{
				GuiGlobals.Instance.RevealConversation(new ConversationData((faceSprite != null) ? faceSprite : conversation.SpriteName, conversation.Name, conversation.Text, conversation.NextId));
			}
		}
		else
		{
			GuiGlobals.Instance.RevealPopup(data);
		}
		return true;
	}

	/// <summary>
	/// A special customer's first visit unlocks its character: the quest that keeps it special.
	/// True when that happened.
	/// </summary>
	public bool CheckCharacterUnlocks(Constants.HeroClass heroClass)
	{
		switch (heroClass)
		{
			case Constants.HeroClass.Blacksmith:
				return Unlock(Constants.UnlockId.Unlock_Blacksmith);
			case Constants.HeroClass.Merchant:
				return Unlock(Constants.UnlockId.Unlock_Merchant);
			case Constants.HeroClass.Critic:
				return Unlock(Constants.UnlockId.Unlock_Noble_M);
			case Constants.HeroClass.Noble:
				return Unlock(Constants.UnlockId.Unlock_Noble_F);
			case Constants.HeroClass.Pollster:
				return Unlock(Constants.UnlockId.Unlock_Pollster);
			case Constants.HeroClass.Crier:
				return Unlock(Constants.UnlockId.Unlock_Crier);
			case Constants.HeroClass.Actor:
				return Unlock(Constants.UnlockId.Unlock_Actor);
			case Constants.HeroClass.Actress:
				return Unlock(Constants.UnlockId.Unlock_Actress);
			case Constants.HeroClass.King:
				return Unlock(Constants.UnlockId.Unlock_King);
			case Constants.HeroClass.Queen:
				return Unlock(Constants.UnlockId.Unlock_Queen);
		}
		return false;
	}

	/// <summary>
	/// A special customer whose character is known unlocks the shop action its class brings, one a
	/// visit: the blacksmith crafting; the merchant selling, then (once a second storefront is
	/// bought, when the waves bring her) the managers; the noble decorating, then the contest; and
	/// the pollster its minions. True when one was unlocked.
	/// </summary>
	public bool CheckActionUnlocks(Constants.HeroClass heroClass)
	{
		switch (heroClass)
		{
			case Constants.HeroClass.Blacksmith:
				return Unlock(Constants.UnlockId.Blacksmith_Crafting);
			case Constants.HeroClass.Merchant:
				return Unlock(Constants.UnlockId.Merchant_Selling)
					|| (IsQuestUnlocked(Constants.UnlockId.Purchase_Island_Shop) && Unlock(Constants.UnlockId.Manage_Shops));
			case Constants.HeroClass.Noble:
				return Unlock(Constants.UnlockId.Decorate_Shops) || Unlock(Constants.UnlockId.Try_Decoration_Contest);
			case Constants.HeroClass.Pollster:
				return Unlock(Constants.UnlockId.Unlock_Pollster_Minions);
		}
		return false;
	}

	/// <summary>
	/// A world is open on the map once its unlock quest is done.
	/// </summary>
	public bool IsWorldUnlocked(string worldId)
	{
		return IsQuestUnlocked(DataGlobals.Instance.GetWorldDataById(worldId).unlock);
	}

	/// <summary>
	/// Gifts drop once some hero class has a gift to give.
	/// </summary>
	public bool AreGiftsUnlocked()
	{
		return _listGifts.Exists(gifts => gifts.giftableItems.Count > 0);
	}

	/// <summary>
	/// Makes characters known (customers that may come); the new ones also go in the customers'
	/// bag.
	/// </summary>
	public void AddUnlockedClasses(List<string> heroIds)
	{
		foreach (string id in heroIds)
		{
			if (_AddOwned(_unlockedClasses, id))
			{
				DataGlobals.Instance.ForceAddToKeyList(id);
			}
		}
	}

	/// <summary>
	/// The known characters' ids (the live list).
	/// </summary>
	public List<string> GetUnlockedClasses()
	{
		return _unlockedClasses;
	}

	public bool IsCharacterUnlocked(string heroId)
	{
		return _unlockedClasses.Contains(heroId);
	}

	/// <summary>
	/// Whether the character is one of the current world's customers.
	/// </summary>
	public bool IsCharacterInWorld(string heroId)
	{
		return DataGlobals.Instance.GetCurrentWorldData().GetAllCustomers().Contains(heroId);
	}

	/// <summary>
	/// The story chapter, from 1 to 4.
	/// </summary>
	public int GetCurrentChapter()
	{
		return _chapter;
	}

	public void GoToChapter(int chapter)
	{
		_chapter = chapter;
	}

	#endregion

	#region Calendar

	/// <summary>
	/// Today (the live object): Year from 0, Month 0 to 11, Day 0 to 27; the weekday is Day % 7,
	/// Monday first.
	/// </summary>
	public GameTimeObject GetGameTime()
	{
		return _gameTime;
	}

	/// <summary>
	/// Weeks since the game began, from 0; the loan curve's index.
	/// </summary>
	public int GetCurrentWeek()
	{
		return (_gameTime.Year * Months_Per_Year + _gameTime.Month) * Weeks_Per_Month + _gameTime.Day / Days_Per_Week;
	}

	public bool IsItMonday()
	{
		return (Constants.Days)(_gameTime.Day % Days_Per_Week) == Constants.Days.Mon;
	}

	public bool IsItFriday()
	{
		return (Constants.Days)(_gameTime.Day % Days_Per_Week) == Constants.Days.Fri;
	}

	/// <summary>
	/// The date of this week's Friday, or of next week's once Friday is past.
	/// </summary>
	public GameTimeObject GetUpcomingFriday()
	{
		int days = ((int)Constants.Days.Fri - _gameTime.Day % Days_Per_Week + Days_Per_Week) % Days_Per_Week;
		GameTimeObject friday = new GameTimeObject(_gameTime.Year, _gameTime.Month, _gameTime.Day);
		_AddDays(friday, days);
		return friday;
	}

	/// <summary>
	/// Moves the calendar on, one day at a time: each new day has no special event until the day's
	/// events (crops, hero missions, the special-event roll, the calendar, saves) have run.
	/// </summary>
	public void PassDays(int days)
	{
		for (int i = 0; i < days; i++)
		{
			_AddDays(_gameTime, 1);
			_specialEventKey = null;
			GuiGlobals.Instance.CheckDayEvents();
		}
		GuiGlobals.Instance.UpdateDateDisplay();
	}

	/// <summary>
	/// Runs when a shop day's report or a dungeon's results close. A shop day ends here, so the
	/// next day comes (a dungeon's day passes when the battle scene leaves). Then the top panel
	/// shows the date, the gold and the special event.
	/// </summary>
	public void DoEndDayDisplayStuff()
	{
		if (GuiGlobals.Instance.IsWorldStarted())
		{
			PassDays(1);
		}
		GuiGlobals.Instance.UpdateDateDisplay();
		GuiGlobals.Instance.UpdateGold(_gold, 0);
		TriggerSpecialEventText();
	}

	/// <summary>
	/// A shop day's length in seconds: 60, longer or shorter on those special days.
	/// </summary>
	public float GetDayLengthInSeconds()
	{
		return Day_Length * (100 + CheckSpecialEventPrices("longer_days") - CheckSpecialEventPrices("shorter_days")) / 100f;
	}

	/// <summary>
	/// The days an expansion takes.
	/// </summary>
	public int GetExpansionDelay()
	{
		return Expansion_Delay;
	}

	/// <summary>
	/// The chance in percent that a day brings a special event.
	/// </summary>
	public int GetPercentSpecialEvent()
	{
		return Special_Event_Chance;
	}

	/// <summary>
	/// Picks today's special event and shows it.
	/// </summary>
	public void RandomizeSpecialEvent()
	{
		_specialEventKey = DataGlobals.Instance.GetRandomEventKeyId();
		TriggerSpecialEventText();
	}

	/// <summary>
	/// Shows today's special event in the top panel, or hides the label on a day without one.
	/// </summary>
	public void TriggerSpecialEventText()
	{
		if (_specialEventKey == null)
		{
			GuiGlobals.Instance.UpdateSpecialEvent(string.Empty, false);
		}
		else
		{
			GuiGlobals.Instance.UpdateSpecialEvent(_GetSpecialEventText(_specialEventKey), true);
		}
	}

	/// <summary>
	/// Today's special event's bonus for key, 0 on other days: customer_influx customers more in a
	/// wave, treasure_buff_equip times the chests' equipment, planting_instant days to grow, and a
	/// percent for the rest (off the merchant's or a dungeon's price, all of it on a free dungeon
	/// day, on or off the day's length, or on the prices of the items of that category).
	/// </summary>
	public int CheckSpecialEventPrices(string eventKey)
	{
		if (_specialEventKey == null || _specialEventKey != eventKey)
		{
			return 0;
		}
		switch (eventKey)
		{
			case "customer_influx":
				return Influx_Customers;
			case "treasure_buff_equip":
				return Treasure_Multiplier;
			case "planting_instant":
				return Instant_Growth_Days;
			case "dungeon_free":
				return 100;
		}
		return Special_Event_Percent;
	}

	private string _GetSpecialEventText(string eventKey)
	{
		switch (eventKey)
		{
			case "customer_influx":
				return "[ffcc33]Customer influx![-] Waves bring more customers today";
			case "treasure_buff_equip":
				return "[ffcc33]Treasure day![-] Chests hold twice the equipment";
			case "planting_instant":
				return "[ffcc33]Fertile day![-] Seeds planted today grow in a day";
			case "merchant_sale":
				return string.Format("[ffcc33]Merchant sale![-] {0}% off at the merchant's", CheckSpecialEventPrices(eventKey));
			case "dungeon_discount":
				return string.Format("[ffcc33]Dungeon discount![-] {0}% off dungeon trips", CheckSpecialEventPrices(eventKey));
			case "dungeon_free":
				return "[ffcc33]Free dungeons![-] Dungeon trips cost nothing today";
			case "longer_days":
				return string.Format("[ffcc33]Long day![-] The day lasts {0}% longer", CheckSpecialEventPrices(eventKey));
			case "shorter_days":
				return string.Format("[ffcc33]Short day![-] The day is {0}% shorter", CheckSpecialEventPrices(eventKey));
		}
		return string.Format("[ffcc33]Special event![-] {0} +{1}% today", eventKey.Replace('_', ' '), CheckSpecialEventPrices(eventKey));
	}

	public void CompleteContest(string contestKey)
	{
		_AddOwned(_completedContests, contestKey);
	}

	public bool HasCompletedContest(string contestKey)
	{
		return _completedContests.Contains(contestKey);
	}

	/// <summary>
	/// Moves a date on by days: 28 days to a month, 12 months to a year.
	/// </summary>
	private void _AddDays(GameTimeObject time, int days)
	{
		time.Day += days;
		time.Month += time.Day / Days_Per_Month;
		time.Day %= Days_Per_Month;
		time.Year += time.Month / Months_Per_Year;
		time.Month %= Months_Per_Year;
	}

	#endregion

	#region Mode, tutorials and warnings

	/// <summary>
	/// DataGlobals builds the loan and ending events from the mode, so it must be set before
	/// DataGlobals.Init.
	/// </summary>
	public Constants.GameMode GetGameMode()
	{
		return _gameMode;
	}

	public void SetGameMode(Constants.GameMode mode)
	{
		_gameMode = mode;
	}

	public bool HasSeenTutorial(string tutorialId)
	{
		return _tutorialsSeen.Contains(tutorialId);
	}

	/// <summary>
	/// Marks a tutorial (or poll) seen; true the first time.
	/// </summary>
	public bool CompleteTutorial(string tutorialId)
	{
		return _AddOwned(_tutorialsSeen, tutorialId);
	}

	/// <summary>
	/// A poll's answer.
	/// </summary>
	public void AddChoice(string choiceId)
	{
		_choices.Add(choiceId);
	}

	/// <summary>
	/// One-time tips and warnings: no caller marks them, so each answers whether it was seen and
	/// counts as seen from then on, and the caller shows it only the first time.
	/// </summary>
	public bool HasSeenCalendarTip() { return _SeenOnce(ref _seenCalendarTip); }
	public bool HasSeenFirstAdjustWarning() { return _SeenOnce(ref _seenFirstAdjustWarning); }
	public bool HasSeenFirstDungeonTutorial() { return _SeenOnce(ref _seenFirstDungeonTutorial); }
	public bool HasSeenFurnishWarning() { return _SeenOnce(ref _seenFurnishWarning); }

	/// <summary>
	/// The first-shop tutorial's state: 0 until it is set (to 1 when a storefront is bought).
	/// </summary>
	public bool HasSeenFirstShopTutorial()
	{
		return _firstShopTutorial != 0;
	}

	public void ResetFirstShopTutorial(int value)
	{
		_firstShopTutorial = value;
	}

	/// <summary>
	/// A new character sees every one-time tip and warning again.
	/// </summary>
	public void ResetAllWarnings()
	{
		_seenCalendarTip = false;
		_seenFirstAdjustWarning = false;
		_seenFirstDungeonTutorial = false;
		_seenFurnishWarning = false;
		_firstShopTutorial = 0;
	}

	private bool _SeenOnce(ref bool seen)
	{
		bool wasSeen = seen;
		seen = true;
		return wasSeen;
	}

	#endregion

	#region Character look and equipment

	public string GetPlayerName()
	{
		return _characterData.name;
	}

	/// <summary>
	/// 'm' or 'f'.
	/// </summary>
	public char GetPlayerGender()
	{
		return _characterData.gender;
	}

	/// <summary>
	/// Stores the new character's name and look. The hair colour is kept as a hex string.
	/// </summary>
	public void SetNewSelfGraphic(string name, string skinId, string hairId, Color32 hairColor, string clothingId, char gender)
	{
		_characterData.name = name;
		_characterData.skinId = skinId;
		_characterData.hairId = hairId;
		_characterData.hairColorId = HelperGlobals.Instance.ColorToHex(hairColor);
		_characterData.clothingId = clothingId;
		_characterData.gender = gender;
	}

	public void SetPreferenceDream(string choice)
	{
		_characterData.pref_dream = choice;
	}

	public void SetPreferenceValue(string choice)
	{
		_characterData.pref_value = choice;
	}

	public void SetPreferencePet(string choice)
	{
		_characterData.pref_pet = choice;
	}

	public string GetSelfSkin()
	{
		return _characterData.skinId;
	}

	public string GetSelfHair()
	{
		return _characterData.hairId;
	}

	public void SetSelfHair(string hairId)
	{
		_characterData.hairId = hairId;
	}

	/// <summary>
	/// The hair colour, fully transparent while the outfit hides the hair.
	/// </summary>
	public Color32 GetSelfHairColor()
	{
		Color32 color = HelperGlobals.Instance.HexToColor(_characterData.hairColorId);
		if (_hideHair)
		{
			return new Color32(color.r, color.g, color.b, 0);
		}
		return color;
	}

	/// <summary>
	/// The hair colour as stored: "rrggbb" without '#'.
	/// </summary>
	public string GetSelfHairColorString()
	{
		return _characterData.hairColorId;
	}

	public void SetSelfHairColor(Color32 color)
	{
		_characterData.hairColorId = HelperGlobals.Instance.ColorToHex(color);
	}

	public string GetSelfClothing()
	{
		return _characterData.clothingId;
	}

	/// <summary>
	/// Takes the clothing sprite id (the outfit's id with the gender letter added).
	/// </summary>
	public void SetSelfClothing(string outfitId)
	{
		_characterData.clothingId = outfitId;
	}

	/// <summary>
	/// Takes the decoration id of the outfit just put on: outfits that hide the hair make the hair
	/// colour transparent.
	/// </summary>
	public void UpdateHairAlpha(string outfitId)
	{
		DecorationData data = DataGlobals.Instance.GetDecorationData(outfitId);
		_hideHair = data != null && data.HideHair();
	}

	/// <summary>
	/// Redraws the player's character in the shop after a change of look.
	/// </summary>
	public void UpdateSelfGraphic()
	{
		if (GuiGlobals.Instance.IsWorldStarted())
		{
			GuiGlobals.Instance.UpdateCharacterOutfit();
		}
	}

	/// <summary>
	/// Null when no weapon is equipped.
	/// </summary>
	public string GetSelfWeapon()
	{
		return _characterData.weaponId;
	}

	public void SetSelfWeapon(string weaponId)
	{
		_characterData.weaponId = weaponId;
		GuiGlobals.Instance.UpdatePrepareBuffText();
	}

	public void ResetSelfWeapon()
	{
		SetSelfWeapon(null);
	}

	/// <summary>
	/// Null when no armor is equipped.
	/// </summary>
	public string GetSelfArmor()
	{
		return _characterData.armorId;
	}

	public void SetSelfArmor(string armorId)
	{
		_characterData.armorId = armorId;
		GuiGlobals.Instance.UpdatePrepareBuffText();
	}

	public void ResetSelfArmor()
	{
		SetSelfArmor(null);
	}

	/// <summary>
	/// The equipped weapon's "attack" augment; 0 without a weapon.
	/// </summary>
	public int GetSelfWeaponAttack()
	{
		return _GetEquipmentAugment(_characterData.weaponId, "attack");
	}

	/// <summary>
	/// The equipped armor's "defense" augment; 0 without armor.
	/// </summary>
	public int GetSelfArmorDefense()
	{
		return _GetEquipmentAugment(_characterData.armorId, "defense");
	}

	private int _GetEquipmentAugment(string itemId, string augment)
	{
		if (itemId == null)
		{
			return 0;
		}
		EquipmentData data = DataGlobals.Instance.GetEquipmentById(itemId);
		return (data != null) ? data.GetSpecificAugmentValue(augment) : 0;
	}

	/// <summary>
	/// The decoration record of the outfit worn, found from its clothing sprite; null for clothing
	/// that is not a decoration.
	/// </summary>
	private DecorationData _GetOutfitData()
	{
		return DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(_characterData.clothingId));
	}

	#endregion

	#region Level, stats and training

	/// <summary>
	/// 1 to 30.
	/// </summary>
	public int GetCharacterLevel()
	{
		return _characterLevel;
	}

	/// <summary>
	/// Raises the level, no higher than 30. Every level trained counts, also those past the cap.
	/// </summary>
	public void IncreaseCharacterLevel(int n)
	{
		_characterLevel = Mathf.Clamp(_characterLevel + n, 1, Max_Character_Level);
		_totalLevelsTrained += n;
	}

	/// <summary>
	/// Maximum HP in dungeon battles: 100 at level 1 and 10 more each level.
	/// </summary>
	public int GetCharacterHP()
	{
		return Base_Character_HP + (_characterLevel - 1) * HP_Per_Level;
	}

	/// <summary>
	/// The chance, in percent, that a training item gives bonus stats: the item's own without
	/// bonuses.
	/// </summary>
	public int GetStatBonusPercent(int bonus)
	{
		return bonus;
	}

	public int GetStrBonusFlat() { return _characterData.str_bonus; }
	public int GetDefBonusFlat() { return _characterData.def_bonus; }
	public int GetCharmBonusFlat() { return _characterData.charm_bonus; }
	public int GetGoldBonusFlat() { return _characterData.gold_bonus; }

	public void IncreaseFlatStr(int n) { _characterData.str_bonus += n; }
	public void IncreaseFlatDef(int n) { _characterData.def_bonus += n; }
	public void IncreaseFlatCharm(int n) { _characterData.charm_bonus += n; }
	public void IncreaseFlatGold(int n) { _characterData.gold_bonus += n; }

	public int GetStrBonusOutfit()
	{
		DecorationData outfit = _GetOutfitData();
		return (outfit != null) ? outfit.GetAttackPoints() : 0;
	}

	public int GetDefBonusOutfit()
	{
		DecorationData outfit = _GetOutfitData();
		return (outfit != null) ? outfit.GetDefensePoints() : 0;
	}

	public int GetCharmBonusOutfit()
	{
		DecorationData outfit = _GetOutfitData();
		return (outfit != null) ? outfit.GetCharmPoints() : 0;
	}

	public int GetGoldBonusOutfit()
	{
		DecorationData outfit = _GetOutfitData();
		return (outfit != null) ? outfit.GetGoldPoints() : 0;
	}

	/// <summary>
	/// Trained strength plus the outfit's.
	/// </summary>
	public int GetStrBonus() { return GetStrBonusFlat() + GetStrBonusOutfit(); }
	public int GetDefBonus() { return GetDefBonusFlat() + GetDefBonusOutfit(); }
	public int GetCharmBonus() { return GetCharmBonusFlat() + GetCharmBonusOutfit(); }

	/// <summary>
	/// The bonus on sale prices in whole percent (30 adds 30% of an item's cost).
	/// </summary>
	public int GetGoldBonus() { return GetGoldBonusFlat() + GetGoldBonusOutfit(); }

	// Each trained stat has its own experience bar: a point of the stat needs the experience
	// between two steps of DataGlobals' curve. The bar's fill is the experience gathered
	// towards the next point.
	public float GetStrPercent() { return _GetStatPercent(_strExp, _characterData.str_bonus); }
	public float GetDefPercent() { return _GetStatPercent(_defExp, _characterData.def_bonus); }
	public float GetCharmPercent() { return _GetStatPercent(_charmExp, _characterData.charm_bonus); }
	public float GetGoldPercent() { return _GetStatPercent(_goldExp, _characterData.gold_bonus); }

	// Training: the points are added to the stat's experience, and every full bar raises the stat
	// by one. The result is the bar's new position counted in bars, e.g. 2.3 for two points
	// gained and a bar 30% full, which is what the training screen animates.
	public float GetNewStrPercent(int addedPoints) { return _AddStatExp(ref _strExp, ref _characterData.str_bonus, addedPoints); }
	public float GetNewDefPercent(int addedPoints) { return _AddStatExp(ref _defExp, ref _characterData.def_bonus, addedPoints); }
	public float GetNewCharmPercent(int addedPoints) { return _AddStatExp(ref _charmExp, ref _characterData.charm_bonus, addedPoints); }
	public float GetNewGoldPercent(int addedPoints) { return _AddStatExp(ref _goldExp, ref _characterData.gold_bonus, addedPoints); }

	/// <summary>
	/// Experience for the next point of a stat at this value; 0 past the end of the curve.
	/// </summary>
	private int _GetStatExpNeeded(int statValue)
	{
		return DataGlobals.Instance.GetExperienceCurveAtLevel(statValue + 1) - DataGlobals.Instance.GetExperienceCurveAtLevel(statValue);
	}

	private float _GetStatPercent(int exp, int statValue)
	{
		int needed = _GetStatExpNeeded(statValue);
		if (needed <= 0)
		{
			return 0f;
		}
		return (float)exp / needed;
	}

	private float _AddStatExp(ref int exp, ref int statValue, int addedPoints)
	{
		int pointsGained = 0;
		exp += addedPoints;
		int needed = _GetStatExpNeeded(statValue);
		while (needed > 0 && exp >= needed)
		{
			exp -= needed;
			statValue++;
			pointsGained++;
			needed = _GetStatExpNeeded(statValue);
		}
		return pointsGained + _GetStatPercent(exp, statValue);
	}

	public void AddTotalTimesTrained(int n)
	{
		_totalTimesTrained += n;
	}

	public int GetTotalLevelsTrained()
	{
		return _totalLevelsTrained;
	}

	/// <summary>
	/// Raises a random crafting skill by n and returns its name.
	/// </summary>
	public string IncreaseRandomExp(int n)
	{
		int skill = Random.Range(0, Skill_Names.Length);
		switch (skill)
		{
			case 0: _characterData.toolmaking += n; break;
			case 1: _characterData.alchemy += n; break;
			case 2: _characterData.capturing += n; break;
			case 3: _characterData.magic += n; break;
			case 4: _characterData.hunting += n; break;
			case 5: _characterData.healing += n; break;
			case 6: _characterData.bartending += n; break;
			case 7: _characterData.gathering += n; break;
			case 8: _characterData.sewing += n; break;
			case 9: _characterData.cooking += n; break;
			default: _characterData.jewelcrafting += n; break;
		}
		return Skill_Names[skill];
	}

	#endregion

	#region Companions and affinity

	/// <summary>
	/// The active companions' ids in slot order (the live list).
	/// </summary>
	public List<string> GetActiveCompanions()
	{
		return _characterData.activeCompanions;
	}

	/// <summary>
	/// Puts a companion in the slot of replacedId, or in the next free slot when replacedId is not
	/// active (an empty slot was picked).
	/// </summary>
	public void AddActiveCompanion(string id, string replacedId, int slotIndex)
	{
		List<string> companions = _characterData.activeCompanions;
		if (companions.Contains(id))
		{
			return;
		}
		int index = (replacedId != null) ? companions.IndexOf(replacedId) : -1;
		if (index >= 0)
		{
			companions[index] = id;
		}
		else if (companions.Count < _friendSlots)
		{
			companions.Add(id);
		}
	}

	public void RemoveActiveCompanion(string heroId)
	{
		_characterData.activeCompanions.Remove(heroId);
	}

	public int GetUnlockedFriendCount()
	{
		return _friendSlots;
	}

	public void IncreaseFriendSlot()
	{
		_friendSlots++;
	}

	/// <summary>
	/// A companion's level, from 1 to 10.
	/// </summary>
	public int GetCompanionLevel(string heroId)
	{
		int level;
		return _companionLevels.TryGetValue(heroId, out level) ? level : 1;
	}

	public void LevelUpCompanion(string heroId, int levels)
	{
		_companionLevels[heroId] = Mathf.Clamp(GetCompanionLevel(heroId) + levels, 1, Max_Companion_Level);
	}

	public List<string> GetActivePets()
	{
		return _characterData.activePets;
	}

	public void UsePet(string petId)
	{
		_AddOwned(_characterData.activePets, petId);
	}

	public void StopPet(string petId)
	{
		_characterData.activePets.Remove(petId);
	}

	public void StopPets()
	{
		_characterData.activePets.Clear();
	}

	public bool IsPetActive(string petId)
	{
		return _characterData.activePets.Contains(petId);
	}

	/// <summary>
	/// The companion of the next park cutscene ("king00", "queen00" or a character id); null for
	/// none.
	/// </summary>
	public string GetCutsceneCompanionId()
	{
		return _cutsceneCompanionId;
	}

	public void ResetCompanionId(string heroId = null)
	{
		_cutsceneCompanionId = heroId;
	}

	/// <summary>
	/// Affinity points with one character (a character id such as "warrior00").
	/// </summary>
	public float GetAffinityPoints(string heroId)
	{
		float points;
		return (heroId != null && _affinityPoints.TryGetValue(heroId, out points)) ? points : 0f;
	}

	public void AddAffinityPoints(string heroId, int points)
	{
		if (heroId == null)
		{
			return;
		}
		_affinityPoints[heroId] = GetAffinityPoints(heroId) + points;
	}

	/// <summary>
	/// Lowers a character's affinity points, no lower than 0.
	/// </summary>
	public void SubtractAffinityPoints(string heroId, float points)
	{
		_affinityPoints[heroId] = Mathf.Max(0f, GetAffinityPoints(heroId) - points);
	}

	/// <summary>
	/// Marks today as the day of an affinity-point hangout.
	/// </summary>
	public void CutscenePointGame()
	{
		_lastPointDay = _GetAbsoluteDay();
	}

	/// <summary>
	/// Days since the last hangout; 0 on its day.
	/// </summary>
	public int GetDaysSinceLastPoint()
	{
		return _GetAbsoluteDay() - _lastPointDay;
	}

	private int _GetAbsoluteDay()
	{
		return (_gameTime.Year * Months_Per_Year + _gameTime.Month) * Days_Per_Month + _gameTime.Day;
	}

	/// <summary>
	/// Affinity with a hero class: one point for each item sold to that class in the shop.
	/// </summary>
	public int GetAffinity(Constants.HeroClass heroClass)
	{
		return _GetCount(_classAffinity, heroClass.ToString());
	}

	public bool HasAffinity(Constants.HeroClass heroClass)
	{
		return GetAffinity(heroClass) > 0;
	}

	/// <summary>
	/// Debug cheat: raises the affinity of every hero class.
	/// </summary>
	public void CheatAffinities()
	{
		foreach (Constants.HeroClass heroClass in System.Enum.GetValues(typeof(Constants.HeroClass)))
		{
			if (heroClass != Constants.HeroClass.None)
			{
				_AddCount(_classAffinity, heroClass.ToString(), Cheat_Class_Affinity);
			}
		}
	}

	/// <summary>
	/// Unlocks the affinity quest that a special customer's class and gender have reached; true when
	/// one was unlocked (its reveal is shown and the customer does not come in).
	/// </summary>
	public bool CheckForAffinityEvents(Constants.HeroClass heroClass, Constants.Gender gender)
	{
		Constants.UnlockId questId = DataGlobals.Instance.FindAffinityQuestId(heroClass, gender, GetAffinity(heroClass));
		if (questId == Constants.UnlockId.None)
		{
			return false;
		}
		string characterId = DataGlobals.Instance.FindCharacterbyGenderClass(gender, heroClass);
		return Unlock(questId, (characterId != null) ? DataGlobals.Instance.GetFaceSpriteById(characterId) : null);
	}

	/// <summary>
	/// Whether an item the character likes (by item id, category or secondary category) is on
	/// display.
	/// </summary>
	public bool HasLikedItem(string heroId)
	{
		return _GetLikedDisplayItems(heroId).Count > 0;
	}

	#endregion

	#region Weekly affinity mission

	/// <summary>
	/// Up to count different affinity missions whose unlock is done, picked at random.
	/// </summary>
	public List<string> GetRandomAffinityEvents(int count)
	{
		List<string> candidates = new List<string>();
		foreach (string id in DataGlobals.Instance.GetAffinityMissionIds())
		{
			MissionData data = DataGlobals.Instance.GetMissionById(id);
			if (data != null && IsQuestUnlocked(data.unlock))
			{
				candidates.Add(id);
			}
		}
		List<string> picked = new List<string>();
		while (picked.Count < count && candidates.Count > 0)
		{
			int index = Random.Range(0, candidates.Count);
			picked.Add(candidates[index]);
			candidates.RemoveAt(index);
		}
		return picked;
	}

	/// <summary>
	/// The week's mission, null when none is running.
	/// </summary>
	public string GetAffinityEventKey()
	{
		return _affinityEventKey;
	}

	/// <summary>
	/// Starts the chosen mission: its target (halved in Easy mode), its progress from now on, its
	/// text in the top panel, and its challenge on the calendar on the coming Friday, when the
	/// result is given.
	/// </summary>
	public void SetAffinityEventAndText(string missionId)
	{
		MissionData data = DataGlobals.Instance.GetMissionById(missionId);
		_affinityEventKey = missionId;
		_thisWeeksAffinityValue = (GetGameMode() == Constants.GameMode.Easy) ? data.GetCost() / 2 : data.GetCost();
		_affinityEventStart = _GetAffinityEventCounter(data);

		GameTimeObject friday = GetUpcomingFriday();
		DataGlobals.Instance.AddToListOfEvents(new ChallengeEventStruct(missionId, Constants.EventCategory.Challenge, data.GetUpdatedDesc(), friday.Day, friday.Month, friday.Year));
		_UpdateAffinityEventText(0);
	}

	/// <summary>
	/// A mission still running on a Monday missed its Friday (or its challenge was not in the
	/// calendar loaded with the game): its challenge moves to the coming Friday.
	/// </summary>
	public void MoveAffinityEventAndText()
	{
		MissionData data = DataGlobals.Instance.GetMissionById(_affinityEventKey);
		GameTimeObject friday = GetUpcomingFriday();
		_RemoveAffinityEvent();
		DataGlobals.Instance.AddToListOfEvents(new ChallengeEventStruct(_affinityEventKey, Constants.EventCategory.Challenge, data.GetUpdatedDesc(), friday.Day, friday.Month, friday.Year));
		EvaluateAffinityEvent();
	}

	/// <summary>
	/// The mission's progress: items sold since it started, to the hero class its reward
	/// description names, or in the sellables category it names ("weapons", "armor", ...), else
	/// all items. Also refreshes the top panel's mission text.
	/// </summary>
	public int EvaluateAffinityEvent()
	{
		MissionData data = (_affinityEventKey != null) ? DataGlobals.Instance.GetMissionById(_affinityEventKey) : null;
		if (data == null)
		{
			return 0;
		}
		int count = _GetAffinityEventCounter(data) - _affinityEventStart;
		_UpdateAffinityEventText(count);
		return count;
	}

	/// <summary>
	/// Ends the mission (after its result) and takes its challenge off the calendar.
	/// </summary>
	public void ResetAffinityEventKey()
	{
		_RemoveAffinityEvent();
		_affinityEventKey = null;
		_affinityEventStart = 0;
		GuiGlobals.Instance.UpdateOwed(string.Empty);
	}

	private int _GetAffinityEventCounter(MissionData data)
	{
		Constants.HeroClass heroClass = Constants.GetHeroClassEnum(data.RewardDesc);
		if (heroClass != Constants.HeroClass.None)
		{
			return GetAffinity(heroClass);
		}
		string noun = (data.RewardDesc != null) ? data.RewardDesc.ToLower() : string.Empty;
		foreach (Constants.SellablesCategory category in new Constants.SellablesCategory[] { Constants.SellablesCategory.Weapon, Constants.SellablesCategory.Armor, Constants.SellablesCategory.Other })
		{
			if (noun.StartsWith(category.ToString().ToLower()))
			{
				return _GetSoldInCategory(category);
			}
		}
		return _totalSold;
	}

	private void _UpdateAffinityEventText(int count)
	{
		GuiGlobals.Instance.UpdateOwed(string.Format("[B8FFC1]{0}/{1}[-]\nMISSION", count, _thisWeeksAffinityValue));
	}

	private void _RemoveAffinityEvent()
	{
		DataGlobals.Instance.GetCalendarEvents().RemoveAll(ev => ev is ChallengeEventStruct && ev.GetId() == _affinityEventKey);
	}

	#endregion

	#region Hero missions and gifts

	/// <summary>
	/// The hero leaves for as many days as the mission lasts.
	/// </summary>
	public void SendHeroOnMission(string heroId, string missionId)
	{
		HeroMissionObject mission = new HeroMissionObject();
		mission.heroId = heroId;
		mission.currentQuestId = missionId;
		mission.daysLeft = DataGlobals.Instance.GetMissionById(missionId).DaysLength;
		_heroMissions.Add(mission);
	}

	/// <summary>
	/// Whether a character (by id) is away on a mission.
	/// </summary>
	public bool IsHeroOnQuest(string heroId)
	{
		return _heroMissions.Exists(m => m.heroId == heroId);
	}

	/// <summary>
	/// The day's tick: every mission has a day less to go.
	/// </summary>
	public void UpdateHeroQuests()
	{
		foreach (HeroMissionObject mission in _heroMissions)
		{
			if (mission.daysLeft > 0)
			{
				mission.daysLeft--;
			}
		}
	}

	/// <summary>
	/// A hero back from a finished mission hands over its rewards; false while it is still away.
	/// </summary>
	public bool TryCompleteHeroQuest(string heroId)
	{
		HeroMissionObject mission = _heroMissions.Find(m => m.heroId == heroId && m.daysLeft <= 0);
		if (mission == null)
		{
			return false;
		}
		_heroMissions.Remove(mission);
		GiveMissionRewards(mission.currentQuestId);
		return true;
	}

	/// <summary>
	/// Puts the mission's rewards in storage. They also become gifts that heroes of the mission
	/// hero's class may give from now on.
	/// </summary>
	public void GiveMissionRewards(string missionId)
	{
		MissionData data = DataGlobals.Instance.GetMissionById(missionId);
		List<string> gifts = _GetClassGifts(data.GetHeroClass());
		string text = string.Empty;
		foreach (KeyValuePair<string, int> reward in data.RewardTable)
		{
			AddItemToStorage(reward.Key, reward.Value);
			if (!gifts.Contains(reward.Key))
			{
				gifts.Add(reward.Key);
			}
			EquipmentData equipment = DataGlobals.Instance.GetEquipmentById(reward.Key);
			text += string.Format("Received [66ffff]{0}[-] x[fcb415]{1}[-]\n", (equipment != null) ? equipment.name : reward.Key, reward.Value);
		}
		GuiGlobals.Instance.RevealAuto(text, "trunk_01", "Mission Complete!", 2f);
	}

	/// <summary>
	/// The gifts heroes of the class can give (the live list).
	/// </summary>
	public List<string> GetGifts(Constants.HeroClass heroClass)
	{
		return _GetClassGifts(heroClass);
	}

	/// <summary>
	/// A random gift of the class; null while it has none.
	/// </summary>
	public string GetGiftableItem(Constants.HeroClass heroClass)
	{
		List<string> gifts = _GetClassGifts(heroClass);
		return (gifts.Count > 0) ? gifts[Random.Range(0, gifts.Count)] : null;
	}

	/// <summary>
	/// A random gift of any class (clickables, treasure, the restaurant); null while there are none.
	/// </summary>
	public string GetRandomGiftForClickable()
	{
		List<string> gifts = new List<string>();
		foreach (GiftDataObject classGifts in _listGifts)
		{
			gifts.AddRange(classGifts.giftableItems);
		}
		return (gifts.Count > 0) ? gifts[Random.Range(0, gifts.Count)] : null;
	}

	private List<string> _GetClassGifts(Constants.HeroClass heroClass)
	{
		string className = heroClass.ToString();
		GiftDataObject gifts = _listGifts.Find(g => g.heroClass == className);
		if (gifts == null)
		{
			gifts = new GiftDataObject();
			gifts.heroClass = className;
			gifts.giftableItems = new List<string>();
			_listGifts.Add(gifts);
		}
		return gifts.giftableItems;
	}

	/// <summary>
	/// The gift quantity above one: none without bonuses.
	/// </summary>
	public int GetGiftBonus()
	{
		return 0;
	}

	public int GetPercentGiftRate()
	{
		return Gift_Rate + _bonusGiftRate;
	}

	public void SetBonusToGiftingRate(int bonus)
	{
		_bonusGiftRate += bonus;
	}

	public int GetPercentQuestRate()
	{
		return Quest_Rate;
	}

	#endregion

	#region Managers

	/// <summary>
	/// A character offers to manage shops (its scripted visit).
	/// </summary>
	public void AddManager(string heroId)
	{
		_AddOwned(_unlockedManagers, heroId);
	}

	public bool IsManagerUnlocked(string heroId)
	{
		return _unlockedManagers.Contains(heroId);
	}

	/// <summary>
	/// The managers free for a storefront: those not managing another one.
	/// </summary>
	public List<string> GetAvailableManagers(string worldId)
	{
		List<string> managers = new List<string>();
		foreach (string heroId in _unlockedManagers)
		{
			if (!_listWorldShelves.Exists(w => w.worldId != worldId && w.manager == heroId))
			{
				managers.Add(heroId);
			}
		}
		return managers;
	}

	/// <summary>
	/// The manager of a storefront (the current one by default); null when unmanaged.
	/// </summary>
	public string GetCurrentManager(string worldId = null)
	{
		WorldDataObject world = _GetWorld((worldId != null) ? worldId : _currentWorld);
		return (world != null) ? world.manager : null;
	}

	/// <summary>
	/// Sets or (with null) clears a storefront's manager.
	/// </summary>
	public void SetManager(string worldId, string heroId)
	{
		WorldDataObject world = _GetWorld(worldId);
		if (world != null)
		{
			world.manager = heroId;
		}
	}

	/// <summary>
	/// Whether a character (by id) manages a storefront.
	/// </summary>
	public bool IsHeroManaging(string heroId)
	{
		return _listWorldShelves.Exists(w => w.manager == heroId);
	}

	/// <summary>
	/// A managed storefront's day: each item on its shelves sells with the customers' purchase
	/// chance, at its set price, and leaves the shelf. The ids sold are added to itemSoldIds.
	/// </summary>
	public int GetProfitFromWorld(string worldId, ref List<string> itemSoldIds)
	{
		int profit = 0;
		WorldDataObject world = _GetWorld(worldId);
		if (world == null)
		{
			return profit;
		}
		foreach (ShelfStruct shelf in world.listShelves)
		{
			for (int i = shelf.shelfItems.Count - 1; i >= 0; i--)
			{
				ShelfItemStruct item = shelf.shelfItems[i];
				EquipmentData data = DataGlobals.Instance.GetEquipmentById(item.itemId);
				if (data == null || Random.Range(0, 100) >= GetPercentPurchaseRate())
				{
					continue;
				}
				profit += Mathf.RoundToInt(data.GetCost() * item.percentCost);
				itemSoldIds.Add(item.itemId);
				shelf.shelfItems.RemoveAt(i);
			}
		}
		return profit;
	}

	#endregion

	#region Storefronts

	/// <summary>
	/// The id of the world being played; null before one is picked.
	/// </summary>
	public string GetCurrentWorld()
	{
		return _currentWorld;
	}

	public void SetCurrentWorld(string worldId)
	{
		_currentWorld = worldId;
	}

	/// <summary>
	/// Every storefront owned (the live list), the first one bought first.
	/// </summary>
	public List<WorldDataObject> GetAllTheWorlds()
	{
		return _listWorldShelves;
	}

	public int GetNumberWorlds()
	{
		return _listWorldShelves.Count;
	}

	public int GetFirstShopWorldLevel()
	{
		return _level;
	}

	/// <summary>
	/// The name the player gave a storefront (the current one by default); null for a world
	/// without one.
	/// </summary>
	public string GetWorldName(string worldId = null)
	{
		WorldDataObject world = _GetWorld((worldId != null) ? worldId : _currentWorld);
		return (world != null) ? world.displayName : null;
	}

	/// <summary>
	/// Names the current world's storefront; the first naming makes the storefront, as it is bought.
	/// A shop opened without a name (a world not bought) makes none. A second storefront unlocks the
	/// second shop (as it gives the UNLOCK_SECOND_SHOP achievement).
	/// </summary>
	public void SetWorldName(string name)
	{
		if (string.IsNullOrEmpty(name) && _GetWorld(_currentWorld) == null)
		{
			return;
		}
		_GetOrAddWorld(_currentWorld).displayName = name;
		if (GetNumberWorlds() > 1)
		{
			Unlock(Constants.UnlockId.Unlock_Second_Shop);
		}
	}

	private WorldDataObject _GetWorld(string worldId)
	{
		return _listWorldShelves.Find(w => w.worldId == worldId);
	}

	/// <summary>
	/// A storefront record's saved style.
	/// </summary>
	private WorldDataStyle _GetWorldStyle(WorldDataObject world)
	{
		return new WorldDataStyle(world.Roof, world.Floor, world.Doors, world.Wallpaper, world.Carpet, world.Front_Mat, world.Fence, world.Left_Decor, world.Right_Decor);
	}

	private WorldDataObject _GetOrAddWorld(string worldId)
	{
		WorldDataObject world = _GetWorld(worldId);
		if (world == null)
		{
			world = new WorldDataObject();
			world.worldId = worldId;
			world.worldLevel = 1;
			world.listShelves = new List<ShelfStruct>();
			world.listCrops = new List<CropStruct>();
			_listWorldShelves.Add(world);
		}
		return world;
	}

	/// <summary>
	/// Builds the current world's shop in the opened Shop scene from its storefront record: level,
	/// style, fixtures with their items, and crops. A storefront never opened before gets level 1
	/// and the default style. The register is not loaded: the shop adds it itself.
	/// </summary>
	public void LoadShopData()
	{
		_displayItems.Clear();
		WorldDataObject world = _GetWorld(_currentWorld);
		if (world == null || world.Roof == null)
		{
			GuiGlobals.Instance.SetWorldLevel((world != null) ? world.worldLevel : 1);
			GuiGlobals.Instance.SetShopStyle(_currentWorld, new WorldDataStyle());
			return;
		}

		GuiGlobals.Instance.SetWorldLevel(world.worldLevel);
		GuiGlobals.Instance.SetShopStyle(world.worldId, _GetWorldStyle(world));

		foreach (ShelfStruct shelf in world.listShelves)
		{
			if (!shelf.isMovable)
			{
				continue;
			}
			ShelfObject shelfObject = GuiGlobals.Instance.CreateNewFixtureFromSave(shelf.shelfId, shelf.shelfLevel, new PointInt(shelf.shelfGridLocX, shelf.shelfGridLocY), shelf.durability, shelf.isMovable, false);
			if (shelfObject == null)
			{
				continue;
			}
			shelfObject.GetShelfBoosts().AddRange(shelf.shelfBoosts);
			foreach (ShelfItemStruct item in shelf.shelfItems)
			{
				PointInt point = new PointInt(item.shelfItemLocX, item.shelfItemLocY);
				if (shelfObject.AddFromLoad(item.itemId, point, item.percentCost, item.percentShine))
				{
					shelfObject.GetShelfItemObject(point)._itemBoosts.AddRange(item.shelfBoosts);
				}
			}
		}

		foreach (CropStruct crop in world.listCrops)
		{
			GuiGlobals.Instance.AddCrop(crop);
		}
	}

	/// <summary>
	/// Writes the open shop into the current world's storefront record: level, style, fixtures (all
	/// but the register) with their items, and crops. Nothing happens outside a shop.
	/// </summary>
	private void _StoreCurrentWorld()
	{
		if (!GuiGlobals.Instance.IsWorldStarted())
		{
			return;
		}
		WorldDataObject world = _GetOrAddWorld(_currentWorld);
		world.worldLevel = GuiGlobals.Instance.GetCurrentWorldLevel();

		WorldDataStyle style = GuiGlobals.Instance.GetCurrentStyle();
		world.Roof = style.Roof;
		world.Floor = style.Floor;
		world.Doors = style.Doors;
		world.Wallpaper = style.Wallpaper;
		world.Carpet = style.Carpet;
		world.Front_Mat = style.Front_Mat;
		world.Fence = style.Fence;
		world.Left_Decor = style.Left_Decor;
		world.Right_Decor = style.Right_Decor;

		world.listShelves = new List<ShelfStruct>();
		foreach (ShelfObject shelf in GuiGlobals.Instance.GetCurrentWorldShelves())
		{
			if (shelf.IsMovable())
			{
				world.listShelves.Add(ConvertShelfObjectToStruct(shelf));
			}
		}
		world.listCrops = new List<CropStruct>(GuiGlobals.Instance.GetCurrentWorldCrops());
		_level = _listWorldShelves[0].worldLevel;
	}

	#endregion

	#region Fixtures and shelves

	/// <summary>
	/// A new fixture for storage (a reward): full durability, empty, not placed.
	/// </summary>
	public ShelfStruct ConvertFixtureToStruct(string fixtureId, int level)
	{
		ShelfStruct shelf = new ShelfStruct();
		shelf.shelfId = fixtureId;
		shelf.shelfLevel = level;
		shelf.isMovable = true;
		shelf.durability = 100f;
		shelf.isInStorage = true;
		shelf.shelfItems = new List<ShelfItemStruct>();
		shelf.shelfBoosts = new List<BoostStruct>();
		return shelf;
	}

	/// <summary>
	/// A placed fixture as saved: place, level, durability, boosts and its items with their price
	/// and shine.
	/// </summary>
	public ShelfStruct ConvertShelfObjectToStruct(ShelfObject shelf)
	{
		ShelfStruct shelfStruct = new ShelfStruct();
		shelfStruct.shelfId = shelf.GetNonUniqueId();
		shelfStruct.shelfLevel = shelf.GetLevel();
		shelfStruct.shelfGridLocX = shelf.GetLocationX();
		shelfStruct.shelfGridLocY = shelf.GetLocationY();
		shelfStruct.isMovable = shelf.IsMovable();
		shelfStruct.durability = shelf.GetDurability();
		shelfStruct.isInStorage = shelf.IsInStorage();
		shelfStruct.shelfBoosts = new List<BoostStruct>(shelf.GetShelfBoosts());
		shelfStruct.shelfItems = new List<ShelfItemStruct>();
		foreach (KeyValuePair<PointInt, ShelfItemObject> kvp in shelf.GetSellables())
		{
			if (kvp.Value.GetItemId() == null)
			{
				continue;
			}
			ShelfItemStruct item = new ShelfItemStruct();
			item.itemId = kvp.Value.GetItemId();
			item.shelfItemLocX = kvp.Key.x;
			item.shelfItemLocY = kvp.Key.y;
			item.percentCost = kvp.Value.GetPercent();
			item.percentShine = kvp.Value.GetShine();
			item.shelfBoosts = new List<BoostStruct>(kvp.Value.GetItemBoosts());
			shelfStruct.shelfItems.Add(item);
		}
		return shelfStruct;
	}

	public void AddShelfToStorage(ShelfStruct shelf)
	{
		shelf.isInStorage = true;
		_shelvesInStorage.Add(shelf);
	}

	/// <summary>
	/// The fixtures in storage: the live list, which the shop edits when one is placed.
	/// </summary>
	public List<ShelfStruct> GetShelvesInStorage()
	{
		return _shelvesInStorage;
	}

	/// <summary>
	/// Counts a fixture bought; the buy_shelf_N / buy_decoration_N quests and achievements follow
	/// the count of its type.
	/// </summary>
	public void AddFixtureBought(string fixtureId, string category, int count)
	{
		Constants.FixtureType fixtureType = Constants.GetFixtureTypeEnum(category);
		if (fixtureType == Constants.FixtureType.None)
		{
			return;
		}
		string type = fixtureType.ToString().ToLower();
		int newCount = _AddCount(_fixturesBought, type, count);

		_CheckCountQuests("buy_" + type + "_", newCount);
		if (newCount - count < 5 && newCount >= 5)
		{
			HelperGlobals.Instance.SetSteamAchievement("BUY_" + type.ToUpper() + "_5");
		}
	}

	public int GetSeenShelves() { return _seenShelves; }
	public int GetSeenDecor() { return _seenDecor; }
	public int GetSeenSpecial() { return _seenSpecial; }
	public void SetSeenShelves(int total) { _seenShelves = total; }
	public void SetSeenDecor(int total) { _seenDecor = total; }
	public void SetSeenSpecial(int total) { _seenSpecial = total; }

	/// <summary>
	/// The global skills of the decorations on show, with their stack counts (the live dictionary).
	/// </summary>
	public Dictionary<string, int> GetGlobalSkillEffects()
	{
		return _globalSkills;
	}

	public void AddGlobalSkill(string effectId)
	{
		_AddCount(_globalSkills, effectId, 1);
	}

	/// <summary>
	/// Removes one stack; a skill that has none is left alone.
	/// </summary>
	public void RemoveGlobalSkill(string effectId)
	{
		_TakeCount(_globalSkills, effectId, 1);
	}

	/// <summary>
	/// The current shop's decoration score in a style: the style's points ("cute:2") of every
	/// decoration on show. Default is the overall score: the "default" points and every style's.
	/// </summary>
	public int GetDecorationScore(Constants.DecorationStyle style)
	{
		WorldDataStyle shopStyle;
		if (GuiGlobals.Instance.IsWorldStarted())
		{
			shopStyle = GuiGlobals.Instance.GetCurrentStyle();
		}
		else
		{
			WorldDataObject world = _GetWorld(_currentWorld);
			if (world == null)
			{
				return 0;
			}
			shopStyle = _GetWorldStyle(world);
		}

		int score = 0;
		foreach (string decorationId in new string[] { shopStyle.Roof, shopStyle.Floor, shopStyle.Doors, shopStyle.Wallpaper, shopStyle.Carpet, shopStyle.Front_Mat, shopStyle.Fence, shopStyle.Left_Decor, shopStyle.Right_Decor })
		{
			DecorationData data = (decorationId != null) ? DataGlobals.Instance.GetDecorationData(decorationId) : null;
			if (data == null)
			{
				continue;
			}
			foreach (Constants.DecorationStyle s in System.Enum.GetValues(typeof(Constants.DecorationStyle)))
			{
				int points;
				if ((style == Constants.DecorationStyle.Default || s == style)
					&& data.Points.TryGetValue(Constants.GetDecorationStyleString(s).ToLower(), out points))
				{
					score += points;
				}
			}
		}
		return score;
	}

	#endregion

	#region Display items and prices

	/// <summary>
	/// Puts qty of the item's id from storage on display; false when storage is short. The first
	/// item ever put on display completes the place_item quest, which shows the Finish button.
	/// </summary>
	public bool AddStoredItemToDisplay(ShelfItemObject item, int qty)
	{
		if (!RemoveItemFromStorage(item.GetItemId(), qty))
		{
			return false;
		}
		_AddDisplayItem(item);
		if (Unlock(Constants.UnlockId.Place_Item))
		{
			GuiGlobals.Instance.RefreshBottomPanel();
		}
		return true;
	}

	/// <summary>
	/// An item restored on a shelf from the save: it was never in storage.
	/// </summary>
	public bool AddLoadedItemToDisplay(ShelfItemObject item)
	{
		_AddDisplayItem(item);
		return true;
	}

	/// <summary>
	/// Takes a displayed item back to storage.
	/// </summary>
	public void ReturnDisplayItemToStorage(ShelfItemObject item, int qty)
	{
		AddItemToStorage(item.GetItemId(), qty);
		_displayItems.Remove(item);
	}

	/// <summary>
	/// A displayed item was sold: it leaves the display (its shelf slot empties).
	/// </summary>
	public void SubtractItemFromDisplay(ShelfItemObject item, int qty)
	{
		_displayItems.Remove(item);
		item.DestroyItem();
	}

	private void _AddDisplayItem(ShelfItemObject item)
	{
		if (!_displayItems.Contains(item))
		{
			_displayItems.Add(item);
		}
	}

	/// <summary>
	/// The items on display (the live list), without those whose shop is gone.
	/// </summary>
	public List<ShelfItemObject> GetAllDisplayItems()
	{
		_displayItems.RemoveAll(item => item == null || item.GetItemId() == null);
		return _displayItems;
	}

	public int GetDisplayItemQuantity()
	{
		return GetAllDisplayItems().Count;
	}

	/// <summary>
	/// Whether the item a customer chose is still on display. When that one is gone, another
	/// displayed item of the same id takes its place.
	/// </summary>
	public bool DoesDisplayItemStillExist(ref ShelfItemObject item, string itemId)
	{
		List<ShelfItemObject> displayed = GetAllDisplayItems();
		if (item != null && displayed.Contains(item) && item.GetItemId() == itemId)
		{
			return true;
		}
		ShelfItemObject other = displayed.Find(d => d.GetItemId() == itemId);
		if (other == null)
		{
			return false;
		}
		item = other;
		return true;
	}

	/// <summary>
	/// The displayed item a customer goes for: one the character likes when there is one, else any;
	/// null with nothing on display.
	/// </summary>
	public ShelfItemObject GetPreferredDisplayItem(string heroId)
	{
		List<ShelfItemObject> choices = _GetLikedDisplayItems(heroId);
		if (choices.Count == 0)
		{
			choices = GetAllDisplayItems();
		}
		return (choices.Count > 0) ? choices[Random.Range(0, choices.Count)] : null;
	}

	private List<ShelfItemObject> _GetLikedDisplayItems(string heroId)
	{
		List<ShelfItemObject> liked = new List<ShelfItemObject>();
		CharacterData character = DataGlobals.Instance.GetCharacterDataById(heroId);
		if (character == null)
		{
			return liked;
		}
		List<string> likes = character.GetLikedItems();
		foreach (ShelfItemObject item in GetAllDisplayItems())
		{
			EquipmentData data = DataGlobals.Instance.GetEquipmentById(item.GetItemId());
			if (likes.Contains(item.GetItemId()) || (data != null && (likes.Contains(data.category) || likes.Contains(data.secondary_category))))
			{
				liked.Add(item);
			}
		}
		return liked;
	}

	/// <summary>
	/// Turns the displayed items' clicks on (setup) or off (build overlay).
	/// </summary>
	public void EnableItems(bool enable)
	{
		foreach (ShelfItemObject item in GetAllDisplayItems())
		{
			item.EnableCollider(enable);
		}
	}

	/// <summary>
	/// Fills a shelf's empty slots from storage with items of the category.
	/// </summary>
	public void Autostock(Constants.SellablesCategory category, ShelfObject shelf)
	{
		foreach (KeyValuePair<PointInt, ShelfItemObject> kvp in shelf.GetSellables())
		{
			if (kvp.Value.GetItemId() != null)
			{
				continue;
			}
			string itemId = _FindStoredItem(category);
			if (itemId == null)
			{
				return;
			}
			shelf.AddOrReplaceItem(itemId, kvp.Key);
		}
	}

	/// <summary>
	/// Returns every item on a shelf to storage.
	/// </summary>
	public void Autoempty(ShelfObject shelf)
	{
		foreach (KeyValuePair<PointInt, ShelfItemObject> kvp in shelf.GetSellables())
		{
			kvp.Value.RemoveItem();
		}
	}

	/// <summary>
	/// A stored item of the category that can go on a shelf (not a key item); null when none is left.
	/// </summary>
	private string _FindStoredItem(Constants.SellablesCategory category)
	{
		foreach (string itemId in GetStoredItems())
		{
			if (GetStoredItemQuantity(itemId) <= 0)
			{
				continue;
			}
			EquipmentData data = DataGlobals.Instance.GetEquipmentById(itemId);
			if (data != null && data.GetCategoryEnum() == category && data.secondary_category != "key_item")
			{
				return itemId;
			}
		}
		return null;
	}

	/// <summary>
	/// The highest price percent, the full price, for the price window and customers alike: no
	/// bonus raises it.
	/// </summary>
	public int GetMaxPercentSellRate(bool forCustomer)
	{
		return Max_Sell_Percent;
	}

	/// <summary>
	/// The dirtiness (0-100) above which a customer will not buy from a fixture; no bonus raises it.
	/// </summary>
	public float GetDirtToleranceBonus(bool forCustomer)
	{
		return Dirt_Tolerance;
	}

	/// <summary>
	/// Late in the day prices go up by the rate given; 0 before.
	/// </summary>
	public float GetLastMinutePriceRateChange(float rate)
	{
		return (GuiGlobals.Instance.GetDaytimePercent() >= Last_Minute_Daytime) ? rate : 0f;
	}

	/// <summary>
	/// Flat gold added by an item's shine.
	/// </summary>
	public int GetItemPolishBonus(int baseCost, float shine)
	{
		return Mathf.RoundToInt(Polish_Flat_Bonus * shine);
	}

	/// <summary>
	/// Gold added by an item's shine, a share of its cost.
	/// </summary>
	public int GetPolishPercentBonus(int baseCost, float shine)
	{
		return Mathf.RoundToInt(baseCost * Polish_Percent_Bonus * shine);
	}

	/// <summary>
	/// Extra price of a crafted item.
	/// </summary>
	public int GetAdditionalCraftedPrice(int baseCost)
	{
		return Mathf.RoundToInt(baseCost * Crafted_Percent_Bonus);
	}

	/// <summary>
	/// Durability that one wipe of the polish rag restores.
	/// </summary>
	public float GetPolishRate()
	{
		return Polish_Rate;
	}

	/// <summary>
	/// Shine lost each frame (never 0: fixtures only get dirty while shine fades).
	/// </summary>
	public float GetPolishDecayBonus()
	{
		return Polish_Decay;
	}

	/// <summary>
	/// The share (0-1) by which fixtures' dirtying is slowed: the player has nothing that slows it.
	/// </summary>
	public float GetPercentDecayDecrease()
	{
		return 0f;
	}

	#endregion

	#region Customers

	/// <summary>
	/// Seconds between two customers (never 0).
	/// </summary>
	public float GetCharacterIntervalRate()
	{
		return Character_Interval;
	}

	/// <summary>
	/// The chance, in percent, that a clickable critter appears: the base rate without bonuses.
	/// </summary>
	public int GetClickableAppearance(int baseRate)
	{
		return baseRate;
	}

	/// <summary>
	/// The fewest customers an advertised wave brings.
	/// </summary>
	public int GetWaveSkillBonus()
	{
		return Wave_Characters;
	}

	/// <summary>
	/// The seconds a customer takes to decide: the base time without bonuses.
	/// </summary>
	public float GetSnapDecisionTime(float baseSeconds)
	{
		return baseSeconds;
	}

	/// <summary>
	/// Customers' and critters' walking speed factor.
	/// </summary>
	public float GetPercentMoveRate()
	{
		return 1f;
	}

	/// <summary>
	/// The chance, in percent, that a passer-by comes in.
	/// </summary>
	public int GetPercentBuyRate()
	{
		return Buy_Rate;
	}

	/// <summary>
	/// The chance, in percent, that a customer in the shop buys.
	/// </summary>
	public int GetPercentPurchaseRate()
	{
		return Purchase_Rate;
	}

	/// <summary>
	/// The chance, in percent, that a customer is a special character; charm adds to it, as the
	/// game's tips say.
	/// </summary>
	public int GetPercentSpecialChar()
	{
		return Special_Character_Rate + _bonusSpecialRate + GetCharmBonus();
	}

	public void SetBonusToSpecialCharacterRate(int bonus)
	{
		_bonusSpecialRate += bonus;
	}

	/// <summary>
	/// A special hero of this class and gender is in the shop now (one at a time of each).
	/// </summary>
	public void AddHeroToScreen(Constants.HeroClass heroClass, Constants.Gender gender)
	{
		_heroesOnScreen.Add(heroClass + "_" + gender);
	}

	public void RemoveHeroFromScreen(Constants.HeroClass heroClass, Constants.Gender gender)
	{
		_heroesOnScreen.Remove(heroClass + "_" + gender);
	}

	public bool IsOnScreen(Constants.HeroClass heroClass, Constants.Gender gender)
	{
		return _heroesOnScreen.Contains(heroClass + "_" + gender);
	}

	public void ClearHeroesOnScreen()
	{
		_heroesOnScreen.Clear();
	}

	public void PokeCustomer()
	{
		_customersPoked++;
	}

	#endregion

	#region Sales

	/// <summary>
	/// Adds a sale to today's list.
	/// </summary>
	public void AddSessionItem(string name, int price)
	{
		_sessionItems.Add(new SessionItemStruct(name, price));
	}

	/// <summary>
	/// Today's sales.
	/// </summary>
	public List<SessionItemStruct> GetSessionResults()
	{
		return _sessionItems;
	}

	public void ResetSession()
	{
		_sessionItems.Clear();
	}

	/// <summary>
	/// Counts count items sold to the buyer's class: in total and in the item's category, with the
	/// sell_total_N / sell_weapon_N / sell_armor_N / sell_other_N quests and achievements that
	/// follow. The buyer's class gains affinity (1 for a sale in the shop, none in the bulk bin).
	/// The tenth item sold opens Advertise, and every tenth brings the pollster to the shop.
	/// </summary>
	public void AddItemSold(string itemId, Constants.HeroClass buyer, int count, int affinity = 0)
	{
		int oldTotal = _totalSold;
		_totalSold += count;
		_CheckCountQuests("sell_total_", _totalSold);
		if (_totalSold >= Wave_Unlock_Sales)
		{
			Unlock(Constants.UnlockId.Unlock_Customer_Wave);
		}
		if (_totalSold / Pollster_Sales > oldTotal / Pollster_Sales)
		{
			GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Pollster, Constants.Gender.Female);
		}
		foreach (int n in Sell_Total_Achievements)
		{
			if (oldTotal < n && _totalSold >= n)
			{
				HelperGlobals.Instance.SetSteamAchievement("SELL_TOTAL_" + n);
			}
		}

		EquipmentData data = DataGlobals.Instance.GetEquipmentById(itemId);
		if (data != null)
		{
			Constants.SellablesCategory category = data.GetCategoryEnum();
			string name = category.ToString().ToLower();
			int newCount = _AddCount(_soldPerCategory, name, count);
			_CheckCountQuests("sell_" + name + "_", newCount);
			int achievement = (category == Constants.SellablesCategory.Other) ? 25 : 10;
			if (newCount - count < achievement && newCount >= achievement)
			{
				HelperGlobals.Instance.SetSteamAchievement(string.Format("SELL_{0}_{1}", name.ToUpper(), achievement));
			}
		}

		_AddCount(_classAffinity, buyer.ToString(), affinity);
	}

	public int GetTotalNumberSold()
	{
		return _totalSold;
	}

	private int _GetSoldInCategory(Constants.SellablesCategory category)
	{
		return _GetCount(_soldPerCategory, category.ToString().ToLower());
	}

	/// <summary>
	/// Unlocks the prefix+N quests (the thresholds DataGlobals read from the quests) that the count
	/// has reached.
	/// </summary>
	private void _CheckCountQuests(string prefix, int count)
	{
		foreach (int value in DataGlobals.Instance.GetSoldItemCheckValues())
		{
			if (value > count)
			{
				break;
			}
			Unlock(DataGlobals.Instance.GetQuestIdFromMap(prefix + value));
		}
	}

	#endregion

	#region Dungeons and battle

	/// <summary>
	/// The dungeon picked on the map; null outside a dungeon run.
	/// </summary>
	public string GetCurrentDungeonId()
	{
		return _currentDungeonId;
	}

	public void SetCurrentDungeon(string dungeonId)
	{
		_currentDungeonId = dungeonId;
	}

	/// <summary>
	/// Ends the run: the battle scene waits for this before going back to the map.
	/// </summary>
	public void ResetCurrentDungeon()
	{
		_currentDungeonId = null;
	}

	/// <summary>
	/// The current dungeon's effect name (its sprite column), also its tutorial id; null outside a
	/// dungeon.
	/// </summary>
	public string GetCurrentDungeonEffect()
	{
		DungeonData data = (_currentDungeonId != null) ? DataGlobals.Instance.GetDungeonDataById(_currentDungeonId) : null;
		return (data != null) ? data.sprite : null;
	}

	/// <summary>
	/// The number of enemies chosen for the endless dungeon: the current dungeon's pool.
	/// </summary>
	public void SetCurrentEnemyCount(int count)
	{
		DungeonData data = (_currentDungeonId != null) ? DataGlobals.Instance.GetDungeonDataById(_currentDungeonId) : null;
		if (data != null)
		{
			data.EnemyCount = count;
		}
	}

	/// <summary>
	/// A won dungeon counts as beaten. The Frozen Hall, whose win opens the Endless Tunnel, lets the
	/// tunnel go on as long as the player likes: the tunnel is hidden once its crystal is found, so
	/// its enemy count has to come before.
	/// </summary>
	public void CompleteCurrentDungeon()
	{
		if (_currentDungeonId != null)
		{
			_AddOwned(_unlockedDungeons, _currentDungeonId);
		}
		if (_currentDungeonId == "cave_dungeon00")
		{
			Unlock(Constants.UnlockId.unlock_cave_dungeon);
		}
	}

	public bool HasBeatenDungeon(string dungeonId)
	{
		return _unlockedDungeons.Contains(dungeonId);
	}

	/// <summary>
	/// The buff item taken into the dungeon; null for none.
	/// </summary>
	public string GetDungeonItem()
	{
		return _dungeonItem;
	}

	public void SetDungeonItem(string itemId, int level)
	{
		_dungeonItem = itemId;
		GuiGlobals.Instance.UpdatePrepareBuffText();
	}

	public void ResetDungeonItem()
	{
		SetDungeonItem(null, 0);
	}

	/// <summary>
	/// The run is over: the buff item is used up.
	/// </summary>
	public void CompleteDungeonItemUse()
	{
		if (_dungeonItem != null)
		{
			RemoveItemFromStorage(_dungeonItem, 1);
			_dungeonItem = null;
		}
	}

	/// <summary>
	/// Belt slots: the character's own plus the bag's.
	/// </summary>
	public int GetBeltSize()
	{
		return _characterData.belt_size + _GetBagBeltBonus();
	}

	/// <summary>
	/// The items on the belt (the live list). They stay in storage until used.
	/// </summary>
	public List<string> GetItemsBrought()
	{
		return _itemsBrought;
	}

	public void AddItemBrought(string itemId, int level)
	{
		if (_itemsBrought.Count < GetBeltSize())
		{
			_itemsBrought.Add(itemId);
		}
		GuiGlobals.Instance.UpdatePrepareBeltText();
	}

	public void ReturnItemBrought(string itemId)
	{
		_itemsBrought.Remove(itemId);
		GuiGlobals.Instance.UpdatePrepareBeltText();
	}

	public void ReturnItemBrought(int index)
	{
		_itemsBrought.RemoveAt(index);
	}

	/// <summary>
	/// A belt item used in battle leaves the belt and storage.
	/// </summary>
	public void UseItemBrought(string itemId)
	{
		_itemsBrought.Remove(itemId);
		RemoveItemFromStorage(itemId, 1);
	}

	/// <summary>
	/// Items found in dungeons; they can drop again anywhere.
	/// </summary>
	public void AddDroppableItem(string itemId)
	{
		if (itemId != null)
		{
			_AddOwned(_droppableItems, itemId);
		}
	}

	/// <summary>
	/// A random item found before; null before any.
	/// </summary>
	public string GetRandomDroppable()
	{
		return (_droppableItems.Count > 0) ? _droppableItems[Random.Range(0, _droppableItems.Count)] : null;
	}

	/// <summary>
	/// count random finds of a category (an item's category or secondary category), by id.
	/// </summary>
	public Dictionary<string, int> GetDroppablesByCategory(string category, int count)
	{
		List<string> matching = _droppableItems.FindAll(id =>
		{
			EquipmentData data = DataGlobals.Instance.GetEquipmentById(id);
			return data != null && (data.category == category || data.secondary_category == category);
		});
		Dictionary<string, int> found = new Dictionary<string, int>();
		for (int i = 0; i < count && matching.Count > 0; i++)
		{
			_AddCount(found, matching[Random.Range(0, matching.Count)], 1);
		}
		return found;
	}

	/// <summary>
	/// A random treasure of the level's rewards; null when there are none.
	/// </summary>
	public RewardData GetRandomReward(int dungeonLevel)
	{
		List<string> rewards = DataGlobals.Instance.GetRewardDataList(dungeonLevel);
		if (rewards == null)
		{
			return null;
		}
		return DataGlobals.Instance.GetRewardData(rewards[Random.Range(0, rewards.Count)]);
	}

	/// <summary>
	/// Extra equipment pieces in a treasure chest: none without bonuses.
	/// </summary>
	public int GetEquipAmountRate()
	{
		return 0;
	}

	public int GetPercentEquipDropRate()
	{
		return Equip_Drop_Rate;
	}

	public int GetPercentIngredientDropRate()
	{
		return Ingredient_Drop_Rate;
	}

	public void AddSeenEnemy(string enemyId)
	{
		if (enemyId != null)
		{
			_AddOwned(_seenEnemies, enemyId);
		}
	}

	public void KillEnemy()
	{
		_enemiesKilled++;
	}

	/// <summary>
	/// Counts an item brought back from a dungeon; the first is the first item obtained.
	/// </summary>
	public void ObtainLoot()
	{
		_lootObtained++;
		Unlock(Constants.UnlockId.Obtained_First_Item);
	}

	#endregion

	#region Badges, points and achievements

	public void AddExplorationPoints(int n)
	{
		_characterData.explorationPoints += n;
	}

	public void AddFortunePoints(int n)
	{
		_characterData.fortunePoints += n;
	}

	public void AddPopularityPoints(int n)
	{
		_characterData.popularityPoints += n;
	}

	public void PlantSeed()
	{
		_seedsPlanted++;
	}

	/// <summary>
	/// Counts clicks per critter type; the 1001st bird gives BIRD_CLICKER.
	/// </summary>
	public void AddTotalClickablesClicked(Constants.ClickableType type)
	{
		int clicks = _AddCount(_clickablesClicked, type.ToString(), 1);
		if (type == Constants.ClickableType.Flying && clicks == 1001)
		{
			HelperGlobals.Instance.SetSteamAchievement("BIRD_CLICKER");
		}
	}

	/// <summary>
	/// The badge a shop review gives: Legend for the final review in challenge mode, Virtuoso after
	/// three decoration contests won, else from the points the player gathered: fortune (Tycoon),
	/// exploration (Adventurer) or popularity (Celebrity) when one leads by far, otherwise the pair
	/// that leads (Globetrotter, Glitterati, Wanderlust).
	/// </summary>
	public Constants.Badge CalculateBadge(bool final)
	{
		if (final && GetGameMode() == Constants.GameMode.Advanced)
		{
			return Constants.Badge.Legend;
		}
		if (_completedContests.Count >= Virtuoso_Contests)
		{
			return Constants.Badge.Virtuoso;
		}
		int fortune = _characterData.fortunePoints;
		int exploration = _characterData.explorationPoints;
		int popularity = _characterData.popularityPoints;

		if (fortune >= exploration && fortune >= popularity)
		{
			if (fortune >= 2 * Mathf.Max(exploration, popularity))
			{
				return Constants.Badge.Tycoon;
			}
			return (exploration >= popularity) ? Constants.Badge.Globetrotter : Constants.Badge.Glitterati;
		}
		if (exploration >= popularity)
		{
			if (exploration >= 2 * Mathf.Max(fortune, popularity))
			{
				return Constants.Badge.Adventurer;
			}
			return (fortune >= popularity) ? Constants.Badge.Globetrotter : Constants.Badge.Wanderlust;
		}
		if (popularity >= 2 * Mathf.Max(fortune, exploration))
		{
			return Constants.Badge.Celebrity;
		}
		return (fortune >= exploration) ? Constants.Badge.Glitterati : Constants.Badge.Wanderlust;
	}

	/// <summary>
	/// Badges belong to the player, not to a save: they are kept in PlayerPrefs, where the start
	/// menu reads them before any save is loaded.
	/// </summary>
	public bool IsBadgeUnlocked(Constants.Badge badge)
	{
		return PlayerPrefs.HasKey("Badge_" + badge);
	}

	/// <summary>
	/// Keeps the badge, shows the start menu's badge button from now on ("First_Badge_Obtained")
	/// and sets its Steam achievement.
	/// </summary>
	public void UnlockNewBadge(Constants.Badge badge)
	{
		if (badge == Constants.Badge.Not_Found)
		{
			return;
		}
		PlayerPrefs.SetInt("Badge_" + badge, 1);
		PlayerPrefs.SetInt("First_Badge_Obtained", 1);
		PlayerPrefs.Save();
		HelperGlobals.Instance.SetSteamAchievement("BADGE_" + badge.ToString().ToUpper());
	}

	#endregion

	#region Other

	/// <summary>
	/// How much the customer-wave roulette slows time (never 0: time is divided by it).
	/// </summary>
	public float GetSlotSlowdownRate()
	{
		return Slot_Slowdown_Rate;
	}

	#endregion
}
