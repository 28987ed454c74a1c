/*
 * Holds one equipment entry built from table fields: the constructor turns the category strings
 * into enums and parses the augments text into a name-to-number table, and the later methods read
 * from that table. The seed methods return 0, false or null unless secondary_category is "seed",
 * and roll chances with Random.Range(0, 99), whose integer upper bound is excluded.
 */
using UnityEngine;

[System.Serializable]
public class EquipmentData : BaseItemData
{
	public string puzzle_sprite;
	public Constants.PieceType puzzle_category;
	protected  System.Collections.Generic.Dictionary<string,int>	_augments;
	public int rotate;
	protected string _category;
	public string secondary_category;
	public string consume_type;
	//BUFFS
	public string growth_info;

	public int rarity = 1;
	public int tier = 1;

	protected Constants.SellablesCategory _sellableCategory = Constants.SellablesCategory.Other;

	public EquipmentData(string category, string sprite, string name, string desc, int cost, string unlock,
	                     string secondary, string augments,
	                     string pSprite, string pCategory, int rotate, int rarity, int tier, string consumepower,
	                     string growth_info
	) : base(category, sprite, name, desc, cost, unlock)
	{
		_sellableCategory = Constants.GetSellableTypeEnum(category);
		puzzle_sprite = pSprite;
		puzzle_category = Constants.GetPieceTypeEnum(pCategory);
		this.rotate = rotate;
		// The augments text goes to the shared parser with ';' and ':' as separators; every
		// augment lookup below reads the table it returns.
		_augments = HelperGlobals.Instance.ParseStringIntTable(augments, false, ';', ':');
		_category = pCategory;
		secondary_category = secondary;
		this.rarity = rarity;
		this.tier = tier;

		if(consumepower != null)
		{
			consume_type = consumepower.ToLower();
		}
		else
		{
			consume_type = null;
		}
		//Buff Constructor
		this.growth_info = growth_info;

		if (secondary_category == "buff") {
			desc += "[E68F8F](One time use only)[-]";
		}
	}

	public Constants.SellablesCategory GetCategoryEnum()
	{
		return _sellableCategory;
	}

	public System.Collections.Generic.Dictionary<string,int> GetAugments()
	{
		return _augments;
	}

	//ADVANCED USAGE
	public int GetSpecificAugmentValue(string str)
	{
		// The key is lowercased, so it only matches keys stored in lower case; a missing key gives
		// 0.
		str = str.ToLower();
		if(!_augments.ContainsKey(str)) return 0;
		return _augments[str];
	}

	//Seeds
	public bool DidTolerateUnwatered() {
		// The roll is 0 to 98, so a tolerance of 30 succeeds on 30 of 99 values, and 99 or more
		// always succeeds.
		if(secondary_category == "seed" && _augments.ContainsKey("tolerance") && Random.Range(0, 99) < _augments["tolerance"]) {
			return true;
		}
		return false;
	}

	//Buffs
	public string GetGrowthInfo() {
		return growth_info;
	}

	public bool GetBackSeed()
	{
		if(secondary_category == "seed" && _augments.ContainsKey("seed_chance") && Random.Range(0, 99) < _augments["seed_chance"]) {
			return true;
		}
		return false;
	}

	public int GetBackPercent() {
		if(secondary_category == "seed" && _augments.ContainsKey("seed_chance")) {
			return _augments["seed_chance"];
		}
		return 0;
	}

	public int GetYield(int nMin = 1)
	{
		//PROCESSING ONLY FOR SEEDS
		if(secondary_category != "seed") return 0;

		if(!_augments.ContainsKey("yield")) return 0;
		//AUGMENTS AVAILABLE

		if(_augments.ContainsKey("min_yield")) nMin = _augments["min_yield"];

		// The integer Random.Range excludes its upper bound, so min_yield 2 and yield 5 give 2, 3
		// or 4; without min_yield the nMin argument, default 1, is the lower bound.
		return Random.Range(nMin, _augments["yield"]);
	}

	public int GetDaysGrowth() {
		//PROCESSING ONLY FOR SEEDS
		if(secondary_category != "seed") return 0;

		if(!_augments.ContainsKey("days")) return 0;
		return _augments["days"];
	}

	public string GetGrowthResultId() {
		//PROCESSING ONLY FOR SEEDS
		if(secondary_category == "seed") return puzzle_sprite; // for seeds, the id to a result item is the sprite of the seed
		return null;
	}
}
