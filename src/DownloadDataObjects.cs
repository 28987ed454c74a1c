/*
 * Defines the game's data records. SkillData, UnlockData and WorldData take rows of string
 * columns, hand the shared columns to the BaseItemData constructor, and split semicolon-separated
 * columns into lists through HelperGlobals.Instance. UnlockData and WorldData also turn id strings
 * into Constants.UnlockId values through DataGlobals.Instance, so both singletons must exist
 * before these objects are built. The [Serializable] classes are plain field bags for world, gift,
 * mission, time, sale and player save state. The getters return the stored lists and dictionary
 * themselves, so a caller's edits change the record.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillData: BaseItemData
{
    
    protected List<int> _values;
    protected List<string> _variables;
    protected Dictionary<string, int> _variablePairs;

    public string 	Prerequisite;
    public string 	Upgrade;
    public float 	Duration;

    public SkillData(string category, string sprite, string name, string desc, int cost, string unlock, string values, string variables, string prerequisite, float duration, string upgrade) 
        : base(category, sprite, name, desc, cost, unlock)
    {
        // A null or empty variables column becomes the single name "default", so the skill still
        // gets a name for its first value to pair with.
        if (variables == null || variables == string.Empty) variables = "default";

        _variables 		    = HelperGlobals.Instance.ParseList(variables, ';');
        _values 		    = HelperGlobals.Instance.ParseIntList(values, ';');
        // Must run after both lists are parsed, because it pairs them by index.
        _CreateVariablePairs();

        Prerequisite	    = prerequisite;
        Upgrade 		    = upgrade;
        Duration 		    = duration;
    }

    /// <summary>
    /// Pairs names and values by position, and the count of names sets the size. For example,
    /// variables "a;b;c" with values "5;3" give a=5, b=3, c=0, while extra values past the last
    /// name are dropped. A repeated name makes Dictionary.Add throw an ArgumentException.
    /// </summary>
    private void _CreateVariablePairs()
    {
        _variablePairs = new Dictionary<string, int>();
        for (int i = 0; i < _variables.Count; i++)
        {
            if (i >= _values.Count)
            {
                // if we have more variables than values, fill it in with a 0 value
                _variablePairs.Add(_variables[i], 0);
            }
            else
            {
                _variablePairs.Add(_variables[i], _values[i]);
            }
        }
    }

    public Dictionary<string, int> GetVariablePairs()
    {
        return _variablePairs;
    }

    // returns the associated value. -1 if doesnt exist
    public int GetValue(string id)
    {
        // A missing id gives -1, so callers can't tell it apart from a stored value of -1.
        if (!_variablePairs.ContainsKey(id)) return -1;

        return _variablePairs[id];
    }

    public List<string> GetVariables()
    {
        return _variables;
    }
}

public class AffinityData
{

    public Constants.Gender 	Gender;
    public int 					Affinity;
    public Constants.UnlockId 	QuestId;
    public Constants.UnlockId	Prerequisite;

    public AffinityData(Constants.UnlockId questId, Constants.UnlockId prereq, int affinity, Constants.Gender gender)
    {
        Gender 		= gender;
        Affinity 	= affinity;
        QuestId 	= questId;
        Prerequisite= prereq;

    }
    

}

public class UnlockData: BaseItemData
{
    public Constants.RevealMessageType type;
    public string text_id;
    public string finish_desc;
    protected List<string> _rewards;
    public Constants.UnlockId unhide_quest;

    public UnlockData(string category, string sprite, string title, string desc, string finish_desc, int points, string prereq, string text_id, string rewards, string unhide_quest) 
        : base(category, sprite, title, desc, points, prereq)
    {
        this.finish_desc = finish_desc;
        this.text_id = text_id;
        // Reads category, which the base constructor has already set, since base constructors run
        // before this body.
        this.type = Constants.GetRevealMessageTypeEnum(this.category);
        _rewards = HelperGlobals.Instance.ParseList(rewards, ';');
        // Matches "show" in any letter case to UnlockId.Show. Every other value, null included,
        // goes to GetUnlockIdEnum.
        this.unhide_quest = (unhide_quest != null && unhide_quest.ToLower() == "show") ? Constants.UnlockId.Show : DataGlobals.Instance.GetUnlockIdEnum(unhide_quest);
    }

    public Constants.UnlockId GetPrerequisite()
    {
        // The prereq argument was passed to the base constructor in its unlock slot, so the
        // prerequisite lives in the inherited unlock field.
        return unlock;
    }

    public string GetRewardId()
    {
        // An empty rewards column gives null here rather than an exception.
        if (_rewards.Count <= 0) return null;
        return _rewards[0];
    }

    // returns the unlock reward of the quest at the given index, the first by default
    public RewardData GetReward(int n = 0)
    {
        // The Count check guards only against an empty list. An n at or past Count still throws
        // ArgumentOutOfRangeException.
        if (_rewards.Count <= 0) return null;
        return DataGlobals.Instance.GetRewardData(_rewards[n]);
    }

    public List<string>  GetRewardsList()
    {
        return _rewards;
    }
}

public class WorldData: BaseItemData
{
    public Constants.UnlockId shop_unlock;
    public string prerequisite;
    public string background_sky;
    public string background_ground;
    public string background_dungeon;

    private List<string> _dungeons, _customers, _special_customers, _all_characters, _other_shops;
    public WorldData(string category, string sprite, string name, string desc, int cost, string unlock, 
        string shop_unlock, string prerequisite, string background_sky, string background_ground, string background_dungeon, string dungeons, string customers, string special_customers, string other_shops) 
        : base(category, sprite, name, desc, cost, unlock)
    {
        this.prerequisite       = prerequisite;
        this.shop_unlock        = DataGlobals.Instance.GetUnlockIdEnum(shop_unlock);
        this.background_sky     = background_sky;
        this.background_ground  = background_ground;
        this.background_dungeon = background_dungeon;
        _dungeons               = HelperGlobals.Instance.ParseList(dungeons, ';');
        _customers              = HelperGlobals.Instance.ParseList(customers, ';');
        _special_customers      = HelperGlobals.Instance.ParseList(special_customers, ';');
        // Built once at construction, with special customers first and then regular ones. A name
        // found in both lists appears twice.
        _all_characters         = new List<string>();
        _all_characters.AddRange(_special_customers);
        _all_characters.AddRange(_customers);
        _other_shops            = HelperGlobals.Instance.ParseList(other_shops, ';');
    }

    public string GetFirstDungeon()
    {
        // With no dungeons listed this returns null, so callers must check before use.
        if (_dungeons.Count <= 0) return null;
        return _dungeons[0];
    }

    public List<string> GetDungeons()
    {
        return _dungeons;
    }

    public List<string> GetOtherShops()
    {
        return _other_shops;
    }

    public List<string> GetAllCustomers()
    {
        return _all_characters;
    }

}

/// <summary>
/// Holds one world's saved shop state: its id, name, level and manager, its shelf and crop lists,
/// and one string per decoration slot.
/// </summary>
[Serializable]
public class WorldDataObject
{
	public string worldId;
	public string displayName;
	public int worldLevel;
	public string manager;

	public List<ShelfStruct> listShelves;
	public List<CropStruct> listCrops;  

    public string Roof;
    public string Floor;
    public string Doors;
    public string Wallpaper;
    public string Carpet;
    public string Front_Mat;
    public string Fence;
    public string Left_Decor;
    public string Right_Decor;
	
	public WorldDataObject()
	{
		// Empty Constructor for Serialization
	}

}

[Serializable]
public class GiftDataObject
{

    public string 			heroClass;
	public List<string> 	giftableItems;

	public GiftDataObject()
	{

	}
}

[Serializable]
public class HeroMissionObject
{
	public string heroId;
	public string currentQuestId;
	public int daysLeft;

	public HeroMissionObject()
	{
		
	}
}

[Serializable]
public class GameTimeObject
{
	/// <summary>
	/// The values are stored exactly as given, with no checks on month or day range.
	/// </summary>
	public int Year, Month, Day;
	
	public GameTimeObject()
	{
		// Empty Constructor for Serialization
	}
	
	public GameTimeObject(int y, int m, int d)
	{
		Year = y;
		Month = m;
		Day = d;
	}
}

[Serializable]
public class SessionItemStruct
{
	
	public string Name;
	/// <summary>
	/// Name stores the id passed to the constructor.
	/// </summary>
	public int SoldPrice;	// price sold by the hero
	
	public SessionItemStruct(string id, int price)
	{ 
		Name = id;
		SoldPrice = price;
    }
}

[Serializable]
public class PlayerSaveData
{
    public string Name;
    public string Date;
    public string Skin;
    public string Hair;
    public string HairColor;
    public string Clothing;

    /// <summary>
    /// The short parameters fill the fields in declaration order: name, date, skin, hair, hair
    /// color, clothing.
    /// </summary>
    public PlayerSaveData(string n, string d, string s, string h, string hc, string c)
    {
        Name        = n;
        Date        = d;
        Skin        = s;
        Hair        = h;
        HairColor   = hc;
        Clothing    = c;
    }
}
