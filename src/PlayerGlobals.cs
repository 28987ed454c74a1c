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
/// starts a fresh game. This half holds the object and its save file, gold, the loan and prices,
/// storage and owned things, quests and unlocks, the calendar, and the game mode and tutorials.
/// </summary>
public partial class PlayerGlobals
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
	private const int Expansion_Cost_Per_Level = 1000;
	private const int Expansion_Delay = 2;
	private const int Friend_Slot_Cost = 5000;

	private const float Default_Bin_Sell_Percent = 0.5f;
	private const float Min_Bin_Sell_Percent = 0.05f;
	private const float Max_Bin_Sell_Percent = 1f;

	private const float Day_Length = 60f;
	private const int Special_Event_Chance = 25;
	private const int Special_Event_Percent = 25;

	private const string Save_File_Name = "_SaveFile_";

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
	public int _chapter;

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
	/// day and Story mode.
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
		_seenCalendarTip = false;
		_seenFirstAdjustWarning = false;
		_seenFirstDungeonTutorial = false;
		_seenFurnishWarning = false;
		_firstShopTutorial = 0;

		_ResetPart2();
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
		string path = _GetSaveFolder() + Save_File_Name + slot;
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
		string path = _GetSaveFolder() + Save_File_Name + slot;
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

	/// <summary>
	/// The first line is a key and the rest the encoded JSON. Readers trim the key's characters off
	/// the front of the rest and put back a lost '{', so the key holds neither of its first two
	/// characters.
	/// </summary>
	private void _WriteSaveFile(int slot)
	{
		string folder = _GetSaveFolder();
		Directory.CreateDirectory(folder);
		string body = HelperGlobals.Instance.SimpleEncryptDecrypt(JsonSerializer.Serialize(this, _jsonOptions));
		string key = (Save_File_Name + slot).Replace(body[0].ToString(), string.Empty).Replace(body[1].ToString(), string.Empty);
		File.WriteAllText(folder + Save_File_Name + slot, key + "\n" + body);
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
		int percentOff = Mathf.Clamp(CheckSpecialEventPrices("dungeon_discount") + CheckSpecialEventPrices("dungeon_free"), 0, 100);
		return baseCost - baseCost * percentOff / 100;
	}

	#endregion

	#region Storage and owned things

	/// <summary>
	/// Adds qty of an item to storage; false for an id that is not an item.
	/// </summary>
	public bool AddItemToStorage(string id, int qty = 1)
	{
		if (id == null || DataGlobals.Instance.GetEquipmentById(id) == null)
		{
			return false;
		}
		_storedItems[id] = GetStoredItemQuantity(id) + qty;
		return true;
	}

	/// <summary>
	/// Takes qty of an item out of storage; false and no change when there are fewer.
	/// </summary>
	public bool RemoveItemFromStorage(string id, int qty)
	{
		int stored = GetStoredItemQuantity(id);
		if (stored < qty)
		{
			return false;
		}
		if (stored == qty)
		{
			_storedItems.Remove(id);
		}
		else
		{
			_storedItems[id] = stored - qty;
		}
		return true;
	}

	public int GetStoredItemQuantity(string id)
	{
		int qty;
		return _storedItems.TryGetValue(id, out qty) ? qty : 0;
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
		_bulkBinItems[id] = GetBulkBinItemQuantity(id) + moved;
	}

	/// <summary>
	/// Takes qty of an item out of the bin (sold, or on its way back to storage); false and no
	/// change when there are fewer.
	/// </summary>
	public bool RemoveBinItems(string id, int qty)
	{
		int inBin = GetBulkBinItemQuantity(id);
		if (inBin < qty)
		{
			return false;
		}
		if (inBin == qty)
		{
			_bulkBinItems.Remove(id);
		}
		else
		{
			_bulkBinItems[id] = inBin - qty;
		}
		return true;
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
		int qty;
		return _bulkBinItems.TryGetValue(id, out qty) ? qty : 0;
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

	public bool AddOutfit(string outfitId) { return _AddOwned(_ownedOutfits, outfitId); }
	public bool DoesOutfitExist(string outfitId) { return _ownedOutfits.Contains(outfitId); }
	public List<string> GetOwnedOutfits() { return _ownedOutfits; }

	public void AddPet(string petId) { _AddOwned(_ownedPets, petId); }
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
	/// A special customer whose character is known unlocks the shop action its class brings: the
	/// blacksmith crafting, the merchant selling, the noble decorating, and the pollster its minions.
	/// True when one was unlocked.
	/// </summary>
	public bool CheckActionUnlocks(Constants.HeroClass heroClass)
	{
		switch (heroClass)
		{
			case Constants.HeroClass.Blacksmith:
				return Unlock(Constants.UnlockId.Blacksmith_Crafting);
			case Constants.HeroClass.Merchant:
				return Unlock(Constants.UnlockId.Merchant_Selling);
			case Constants.HeroClass.Noble:
				return Unlock(Constants.UnlockId.Decorate_Shops);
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
	/// percent for the rest (off the merchant's or a dungeon's price, on or off the day's length,
	/// or on the prices of the items of that category).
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
				return 10;
			case "treasure_buff_equip":
				return 2;
			case "planting_instant":
				return 1;
			case "dungeon_discount":
			case "longer_days":
				return 50;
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
	/// One-time tips and warnings: each answers whether it was seen and counts as seen from then on,
	/// so the caller shows it only the first time.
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
}
