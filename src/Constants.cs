/*
 * Turns the data tables' strings into the game's enums and its enums back into display text, and
 * holds the fixed lists and intervals that other code reads. Every Get...Enum wrapper sends its
 * string through _ParseEnum with its own fallback, so an unmatched or null cell becomes a known
 * value instead of an exception. The name helpers go the other way, mostly by ToString, with
 * switches for the plurals, skills, tile labels and tile colours. No member keeps state between
 * calls; the static tables are built once and only read here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's shared enums, fixed values and the string-to-enum lookups that the data tables go
/// through. Where the code casts or counts an enum, its values are fixed here to match.
/// </summary>
public static class Constants
{
	#region Enums with fixed values
	/// <summary>
	/// The bag file's tile codes, cast straight to this enum, so each value is its code.
	/// </summary>
	public enum GridTileType
	{
		/// <summary>
		/// A code outside 0 to 10 still casts to this enum without error, and both
		/// GetGridTileTypeString and GetTileColor then fall to their default, giving "Normal" and
		/// white.
		/// </summary>
		eEmpty = 0,
		/// <summary>
		/// No switch below names eNormal; it reaches the default branches on purpose, giving
		/// "Normal" and Color.white.
		/// </summary>
		eNormal = 1,
		eWarpBack = 2,
		eCountMultiplier = 3,
		/// <summary>
		/// The families interleave: multipliers are 3, 5, 8 and 9 (x2 to x5), gold tiles 4, 6 and 7
		/// (50% to 100%), so neither family can be picked out by a value range.
		/// </summary>
		eConvertToGold50 = 4,
		eCountMultiplierx3 = 5,
		eConvertToGold75 = 6,
		eConvertToGold100 = 7,
		eCountMultiplierx4 = 8,
		eCountMultiplierx5 = 9,
		eClearAllIfOccupied = 10
	}

	/// <summary>
	/// Cast from 0 (male) and 1 (female).
	/// </summary>
	public enum Gender
	{
		/// <summary>
		/// A stored 0 or 1 casts straight back; any other int casts to an unnamed Gender.
		/// </summary>
		Male = 0,
		Female = 1
	}

	/// <summary>
	/// 0 to 8 are the bottom menu's buttons (MenuImageButton0..8); the negative values are modes
	/// with no button.
	/// </summary>
	public enum MenuButton
	{
		Build = 0,
		Action = 1,
		Training = 2,
		Merchant = 3,
		Craft = 4,
		Decorate = 5,
		Manage = 6,
		Salvage = 7,
		Trunk = 8,
		/// <summary>
		/// GuiMode.Normal is this value, so "no mode" and "no button pressed" compare equal.
		/// </summary>
		None = -1,
		Edit = -2,
		Upgrade = -3,
		Polish = -4,
		Contest = -5,
		Dungeon = -6,
		Mission = -7
	}

	/// <summary>
	/// Collection tabs, CollectionsButton0..5; the unlock rules in PanelBottomMenu go by number.
	/// </summary>
	public enum CollectionButton
	{
		/// <summary>
		/// Six tabs, 0 to 5; a tab's number is its index in the CollectionsButton names.
		/// </summary>
		Quests = 0,
		Villagers = 1,
		Boosts = 2,
		Dungeons = 3,
		Recipes = 4,
		Pets = 5
	}

	/// <summary>
	/// Build menu tabs, CategoryTextButton0..2.
	/// </summary>
	public enum BuildCategory
	{
		Fixtures = 0,
		Decoration = 1,
		Special = 2
	}

	/// <summary>
	/// Sellables tabs, CategoryTextButton0..3, also used as list indexes.
	/// </summary>
	public enum SellablesCategory
	{
		/// <summary>
		/// GetSellableTypeEnum falls back to Other (3), not All, so an item whose category cell
		/// matches nothing is filed under Other.
		/// </summary>
		All = 0,
		Weapon = 1,
		Armor = 2,
		Other = 3
	}

	/// <summary>
	/// The fixtures table's locations column, ';'-separated names OR-ed together.
	/// </summary>
	[Flags]
	public enum ItemLocation
	{
		/// <summary>
		/// Each value is one bit, so both names OR-ed give 3, and (loc &amp; AllUpper) != 0 tests
		/// one side; with [Flags], ToString of 3 gives "AllUpper, AllLower".
		/// </summary>
		None = 0,
		AllUpper = 1,
		AllLower = 2
	}

	/// <summary>
	/// Seven days a week; GetDayName gives these names, Monday first.
	/// </summary>
	public enum Days
	{
		/// <summary>
		/// No explicit values, so Mon is 0 and Sun is 6; GetDayName(7) casts to an unnamed value
		/// and ToString gives "7", not a day name.
		/// </summary>
		Mon,
		Tue,
		Wed,
		Thu,
		Fri,
		Sat,
		Sun
	}

	/// <summary>
	/// 0 to 3 are shop reactions; 4 to 10 are the greetings that affinity rolls pick by value.
	/// </summary>
	public enum Emotions
	{
		/// <summary>
		/// The greetings sit in one run from 4 to 10, seven values, so a roll in that range casts
		/// straight to one of them.
		/// </summary>
		Happy = 0,
		Disgust = 1,
		Shock = 2,
		Bargain = 3,
		Cool = 4,
		Nerd = 5,
		Sad = 6,
		Shady = 7,
		Wink = 8,
		Blush = 9,
		Tear = 10
	}

	/// <summary>
	/// In grid order; each name is also the badge's sprite name. Not_Found is no badge.
	/// </summary>
	public enum Badge
	{
		/// <summary>
		/// Adventurer is 0 and Legend 7, so the eight real badges come before Not_Found (8); a loop
		/// stopping at Not_Found covers each badge once.
		/// </summary>
		Adventurer,
		Tycoon,
		Celebrity,
		Globetrotter,
		Wanderlust,
		Glitterati,
		Virtuoso,
		Legend,
		Not_Found
	}
	#endregion

	#region Enums
	/// <summary>
	/// None is first, so default(AgeGroup) and GetAgeGroupEnum's fallback are the same value;
	/// CharacterAttribute, CharacterType, PetType, CropState, HeroClass and SpecialCategory keep
	/// None first as well.
	/// </summary>
	public enum AgeGroup
	{
		None,
		Child,
		Adult,
		Elder
	}

	/// <summary>
	/// The point totals that badges are earned by.
	/// </summary>
	public enum CharacterAttribute
	{
		None,
		Fortune,
		Exploration,
		Popularity
	}

	public enum CharacterType
	{
		None,
		Hero,
		Villager
	}

	public enum PetType
	{
		None,
		Bird,
		Cat,
		Dog
	}

	/// <summary>
	/// GetClickableTypeEnum gives Ground only for the exact id "Tumbleweed"; every other id, null
	/// included, is Flying.
	/// </summary>
	public enum ClickableType
	{
		Flying,
		Ground
	}

	public enum ClosetMode
	{
		Owned,
		Boutique
	}

	/// <summary>
	/// GetConsumeTypeEnum falls back to Attack, so an unmatched cell reads as an Attack consumable.
	/// </summary>
	public enum ConsumeType
	{
		Attack,
		Defense,
		Health,
		Tame,
		HP_Reduce_Flat,
		HP_Reduce_Percent,
		HoT_Flat,
		HoT_Percent
	}

	public enum CropState
	{
		None,
		Seed,
		Watered,
		Wilted,
		Harvestable
	}

	public enum DebugType
	{
		Message,
		Warning,
		Error,
		ToDo
	}

	/// <summary>
	/// GetDecorationCategoryEnum falls back to Roof (0); names with underscores, such as
	/// Left_Decor, also match when the cell has "left decor".
	/// </summary>
	public enum DecorationCategory
	{
		Roof,
		Floor,
		Wallpaper,
		Fence,
		Carpet,
		Front_Mat,
		Doors,
		Left_Decor,
		Right_Decor,
		Prop,
		Outfit
	}

	public enum DecorationStyle
	{
		Default,
		Cute,
		Cool,
		Funny,
		Scary,
		Festive
	}

	public enum Direction
	{
		Left,
		Right,
		Up,
		Down
	}

	/// <summary>
	/// Read from a dungeon's sprite; a dungeon with none stays Normal.
	/// </summary>
	public enum DungeonEffect
	{
		/// <summary>
		/// Normal is 0 and the fallback of GetDungeonTypeEnum; GetDungeonTypeString is plain
		/// ToString, so a parsed name comes back in this spelling, e.g. "dark and light" gives
		/// "Dark_And_Light".
		/// </summary>
		Normal,
		Puddles,
		Dirt,
		Mist,
		Freeze,
		Bullets,
		Dark_And_Light,
		Gravity_Up,
		Gravity_Down,
		Gravity_Left,
		Gravity_Right,
		Item_Death,
		Farm,
		Restaurant,
		Boutique,
		Stable
	}

	/// <summary>
	/// GetEventCategory strips "_event" before parsing, so "ending_event" gives Ending; "event"
	/// alone matches nothing and gives Default.
	/// </summary>
	public enum EventCategory
	{
		Default,
		Payment,
		Decoration,
		Contest,
		Challenge,
		Ending
	}

	public enum FaceMode
	{
		Level,
		Affinity
	}

	/// <summary>
	/// Right is the default: walkers set only Left, and a field left unset walks right.
	/// </summary>
	public enum FacingDirection
	{
		Right,
		Left
	}

	/// <summary>
	/// None is last (2) here, so default(FixtureType) is Shelf while GetFixtureTypeEnum's fallback
	/// is None; the two are not the same.
	/// </summary>
	public enum FixtureType
	{
		Shelf,
		Decoration,
		None
	}

	public enum GameData
	{
		Load,
		Save
	}

	public enum GameMode
	{
		Normal,
		Easy,
		Advanced,
		Debt,
		Sandbox,
		Shop,
		Story,
		Triathlon
	}

	/// <summary>
	/// The plural helpers build text from these names, so renaming a member changes what players
	/// read, e.g. Warrior gives "Warriors".
	/// </summary>
	public enum HeroClass
	{
		None,
		Warrior,
		Archer,
		Mage,
		Cleric,
		Fighter,
		Ninja,
		Bard,
		Pirate,
		Blacksmith,
		Merchant,
		Noble,
		Critic,
		Pollster,
		Crier,
		Actor,
		Actress,
		King,
		Queen,
		Plebian
	}

	public enum Music
	{
		MENU,
		TOWN,
		BATTLE,
		BOSS,
		HAUSU,
		STORY,
		LOL
	}

	public enum ParticleEffect
	{
		Alert,
		DustOff,
		ItemPlacement,
		Polish,
		PolishLooping,
		SoldEffect,
		TreasureEffect,
		CelebrateEffect,
		CelebrateEffectSmall,
		BadgeEffect,
		BadgeEffect2,
		LevelUpEffect,
		WaterPlant
	}

	/// <summary>
	/// Puzzle piece shapes; e0_1x1_ingredient marks ingredients.
	/// </summary>
	public enum PieceType
	{
		/// <summary>
		/// GetPieceTypeEnum falls back to this first value, so an unmatched shape cell reads as an
		/// ingredient.
		/// </summary>
		e0_1x1_ingredient,
		e1_1x1_single,
		e2_1x2_double,
		e3_1x3_line,
		e3_2x2_L,
		e3_2x2_L_rev,
		e4_2x2_block,
		e4_2x3_L,
		e4_2x3_L_rev,
		e4_3x2_S_rev,
		e4_3x2_S,
		e4_1x4_line,
		e4_2x3_T,
		e5_2x4_h,
		e5_2x4_h_rev,
		e5_2x3_b,
		e5_2x3_b_rev,
		e5_3x3_L,
		e5_3x3_L_rev,
		e5_3x3_S,
		e5_3x3_S_rev,
		e5_3x3_T,
		e5_3x2_u,
		e5_3x3_m,
		e6_3x3_Y,
		e6_4x2_hat,
		e6_4x2_u,
		e6_2x5_L,
		e6_2x5_L_rev,
		e6_3x4_h,
		e6_3x4_h_rev,
		e6_2x4_b,
		e6_3x2_block,
		e6_2x4_b_rev,
		e7_4x2_6,
		e7_4x2_6_rev,
		e7_2x5_b,
		e7_2x5_b_rev,
		e7_4x3_G,
		e7_4x3_G_rev,
		e7_3x4_q,
		e7_3x4_q_rev,
		e7_3x4_sword,
		e7_3x3_shield,
		e9_3x3_block,
		eX_4x4_armor,
		eX_4x4_ring,
		eX_4x5_spider,
		eX_5x4_U,
		eX_3x3_H,
		eX_4x3_helm,
		eX_5x3_cane,
		eX_4x4_cross,
		eX_4x4_T
	}

	/// <summary>
	/// Other is the fallback of GetProductCategoryEnum.
	/// </summary>
	public enum ProductCategory
	{
		Pet,
		Skill,
		Recipe,
		Buff,
		Equipment,
		Decor,
		Outfit,
		Bag,
		Drink,
		Other
	}

	/// <summary>
	/// Popup is both 0 and the fallback of GetRevealMessageTypeEnum.
	/// </summary>
	public enum RevealMessageType
	{
		Popup,
		Conversation
	}

	/// <summary>
	/// Resource is both 0 and the fallback of GetRewardCategoryEnum.
	/// </summary>
	public enum RewardCategory
	{
		Resource,
		Currency,
		Equipment,
		Fixture,
		Recipe,
		Outfit,
		Bag,
		Dungeon
	}

	/// <summary>
	/// One clip each, registered in MusicController.Start.
	/// </summary>
	public enum SoundEffect
	{
		CLICK,
		HIT,
		DEFEND,
		HEAL,
		DEFEAT,
		SHINY,
		TING,
		WARP,
		ALERT,
		SMASH,
		SPARKLE,
		KACHING,
		KACHING2,
		SPLASH,
		WHOOSH,
		CONSTRUCTION,
		LAZER,
		PRIZE_FAST,
		PRIZE_FASTER,
		PRIZE_SLOW,
		IDEA,
		UGH,
		DEMOLISH,
		TUNNEL,
		SQUEAK,
		JUMP,
		DROP,
		BUMP,
		COLLECT,
		FANFARE,
		FANFARE2,
		FANFARE3,
		POSITIVE,
		ACHIEVEMENT,
		ERROR_SHORT,
		ERROR,
		SUCCESS,
		CHIRP,
		FOREBODING,
		GAMEOVER,
		WIND,
		THUNDER,
		CHIRP2,
		STREAM,
		FOREST,
		CHATTER,
		CHATTER2,
		CHATTER3,
		CHATTER_MED,
		POWERUP,
		FIREBALL,
		FRIEND_BUFF,
		FIREBOLT,
		FHIT_1,
		FHIT_2,
		FHIT_3,
		FRIEND_GLIDE,
		FRIEND_JUMP,
		FRIEND_BELL,
		FRIEND_ESCAPE,
		FRIEND_ESCAPE2,
		DESTROY,
		POSITIVISH,
		ERRORISH,
		APPARATE,
		POOF1,
		DISTANT,
		LOVELY,
		ERROR_LONG
	}

	public enum SpecialCategory
	{
		None,
		Equipment,
		Buff,
		Seed
	}

	public enum UnityTag
	{
		Grid,
		Character,
		Accent,
		Fixture
	}

	/// <summary>
	/// Quests and unlocks. DataGlobals maps the quests table's keys to these; the name, upper-cased,
	/// is also the Steam achievement's. The quests table's "show" gives Show, which the collections
	/// read as ShowByDefault, so the two are one value.
	/// </summary>
	public enum UnlockId
	{
		/// <summary>
		/// NotFound is 1; None stays 0, so a default UnlockId is None, not NotFound.
		/// </summary>
		None,
		NotFound,
		Show,
		/// <summary>
		/// An alias takes no new number: ShowByDefault is 2 like Show, Blocked after it is 3, and
		/// ToString of 2 may give either name.
		/// </summary>
		ShowByDefault = Show,
		Blocked,
		/// <summary>
		/// After Show no member has an explicit value, so each value is its place in the list;
		/// adding a member anywhere renumbers every later one.
		/// </summary>
		Sell_1_Item,
		Sell_5_Items,
		Sell_10_Items,
		Sell_15_Items,
		Sell_20_Items,
		Sell_25_Items,
		Sell_30_Items,
		Sell_35_Items,
		Sell_40_Items,
		Sell_45_Items,
		Sell_50_Items,
		Sell_55_Items,
		Sell_60_Items,
		Sell_65_Items,
		Sell_70_Items,
		Sell_75_Items,
		Sell_80_Items,
		Sell_85_Items,
		Sell_90_Items,
		Sell_95_Items,
		/// <summary>
		/// Thresholds run by 5 up to 100, then 110 and 125, by 25 up to 1000, then by 100 up to
		/// 10000.
		/// </summary>
		Sell_100_Items,
		Sell_110_Items,
		Sell_125_Items,
		Sell_150_Items,
		Sell_175_Items,
		Sell_200_Items,
		Sell_225_Items,
		Sell_250_Items,
		Sell_275_Items,
		Sell_300_Items,
		Sell_325_Items,
		Sell_350_Items,
		Sell_375_Items,
		Sell_400_Items,
		Sell_425_Items,
		Sell_450_Items,
		Sell_475_Items,
		Sell_500_Items,
		Sell_525_Items,
		Sell_550_Items,
		Sell_575_Items,
		Sell_600_Items,
		Sell_625_Items,
		Sell_650_Items,
		Sell_675_Items,
		Sell_700_Items,
		Sell_725_Items,
		Sell_750_Items,
		Sell_775_Items,
		Sell_800_Items,
		Sell_825_Items,
		Sell_850_Items,
		Sell_875_Items,
		Sell_900_Items,
		Sell_925_Items,
		Sell_950_Items,
		Sell_975_Items,
		Sell_1000_Items,
		Sell_1100_Items,
		Sell_1200_Items,
		Sell_1300_Items,
		Sell_1400_Items,
		Sell_1500_Items,
		Sell_1600_Items,
		Sell_1700_Items,
		Sell_1800_Items,
		Sell_1900_Items,
		Sell_2000_Items,
		Sell_2100_Items,
		Sell_2200_Items,
		Sell_2300_Items,
		Sell_2400_Items,
		Sell_2500_Items,
		Sell_2600_Items,
		Sell_2700_Items,
		Sell_2800_Items,
		Sell_2900_Items,
		Sell_3000_Items,
		Sell_3100_Items,
		Sell_3200_Items,
		Sell_3300_Items,
		Sell_3400_Items,
		Sell_3500_Items,
		Sell_3600_Items,
		Sell_3700_Items,
		Sell_3800_Items,
		Sell_3900_Items,
		Sell_4000_Items,
		Sell_4100_Items,
		Sell_4200_Items,
		Sell_4300_Items,
		Sell_4400_Items,
		Sell_4500_Items,
		Sell_4600_Items,
		Sell_4700_Items,
		Sell_4800_Items,
		Sell_4900_Items,
		Sell_5000_Items,
		Sell_5100_Items,
		Sell_5200_Items,
		Sell_5300_Items,
		Sell_5400_Items,
		Sell_5500_Items,
		Sell_5600_Items,
		Sell_5700_Items,
		Sell_5800_Items,
		Sell_5900_Items,
		Sell_6000_Items,
		Sell_6100_Items,
		Sell_6200_Items,
		Sell_6300_Items,
		Sell_6400_Items,
		Sell_6500_Items,
		Sell_6600_Items,
		Sell_6700_Items,
		Sell_6800_Items,
		Sell_6900_Items,
		Sell_7000_Items,
		Sell_7100_Items,
		Sell_7200_Items,
		Sell_7300_Items,
		Sell_7400_Items,
		Sell_7500_Items,
		Sell_7600_Items,
		Sell_7700_Items,
		Sell_7800_Items,
		Sell_7900_Items,
		Sell_8000_Items,
		Sell_8100_Items,
		Sell_8200_Items,
		Sell_8300_Items,
		Sell_8400_Items,
		Sell_8500_Items,
		Sell_8600_Items,
		Sell_8700_Items,
		Sell_8800_Items,
		Sell_8900_Items,
		Sell_9000_Items,
		Sell_9100_Items,
		Sell_9200_Items,
		Sell_9300_Items,
		Sell_9400_Items,
		Sell_9500_Items,
		Sell_9600_Items,
		Sell_9700_Items,
		Sell_9800_Items,
		Sell_9900_Items,
		Sell_10000_Items,
		/// <summary>
		/// Per-category thresholds 5, 10, 25 and 50, grouped by count, each with Weapons, Armor and
		/// Other.
		/// </summary>
		Sell_5_Weapons,
		Sell_5_Armor,
		Sell_5_Other,
		Sell_10_Weapons,
		Sell_10_Armor,
		Sell_10_Other,
		Sell_25_Weapons,
		Sell_25_Armor,
		Sell_25_Other,
		Sell_50_Weapons,
		Sell_50_Armor,
		Sell_50_Other,
		/// <summary>
		/// Shelves and decorations bought, at 5, 10, 25 and 50, grouped by count.
		/// </summary>
		Buy_5_Shelves,
		Buy_5_Decorations,
		Buy_10_Shelves,
		Buy_10_Decorations,
		Buy_25_Shelves,
		Buy_25_Decorations,
		Buy_50_Shelves,
		Buy_50_Decorations,
		Unlock_Blacksmith,
		Unlock_Merchant,
		Unlock_Noble_M,
		Unlock_Noble_F,
		Unlock_Pollster,
		Unlock_Pollster_Minions,
		Unlock_Crier,
		Unlock_Actor,
		Unlock_Actress,
		Unlock_King,
		Unlock_Queen,
		/// <summary>
		/// Some members are lower case; the table keys mapped to them and the upper-cased
		/// achievement names come from these exact spellings.
		/// </summary>
		unlock_cave,
		unlock_cave_dungeon,
		unlock_crystal_info,
		unlock_crystal_1,
		obtain_crystal_1,
		unlock_crystal_2,
		obtain_crystal_2,
		unlock_crystal_3,
		obtain_crystal_3,
		unlock_crystal_4,
		obtain_crystal_4,
		finish_kings_quest,
		unlock_spaceship_info,
		affinity_crystal_info,
		finish_queens_quest,
		saw_credits,
		unlock_restaurant,
		unlock_boutique,
		unlock_stable,
		open_restaurant,
		open_boutique,
		open_stable,
		unlock_boutique_items_2,
		unlock_boutique_items_3,
		unlock_boutique_items_4,
		pixel_isle_dungeon00,
		pixel_isle_dungeon01,
		pixel_isle_dungeon02,
		pixel_isle_dungeon03,
		/// <summary>
		/// Affinity steps of 5 up to 100 for most classes; Blacksmith starts at 3, 5, 7 and 9,
		/// Merchant at 2, 4, 5, 6 and 8, and Pirate and Noble stop at 30.
		/// </summary>
		Warrior_Affinity_5,
		Warrior_Affinity_10,
		Warrior_Affinity_15,
		Warrior_Affinity_20,
		Warrior_Affinity_25,
		Warrior_Affinity_30,
		Warrior_Affinity_35,
		Warrior_Affinity_40,
		Warrior_Affinity_45,
		Warrior_Affinity_50,
		Warrior_Affinity_55,
		Warrior_Affinity_60,
		Warrior_Affinity_65,
		Warrior_Affinity_70,
		Warrior_Affinity_75,
		Warrior_Affinity_80,
		Warrior_Affinity_85,
		Warrior_Affinity_90,
		Warrior_Affinity_95,
		Warrior_Affinity_100,
		Mage_Affinity_5,
		Mage_Affinity_10,
		Mage_Affinity_15,
		Mage_Affinity_20,
		Mage_Affinity_25,
		Mage_Affinity_30,
		Mage_Affinity_35,
		Mage_Affinity_40,
		Mage_Affinity_45,
		Mage_Affinity_50,
		Mage_Affinity_55,
		Mage_Affinity_60,
		Mage_Affinity_65,
		Mage_Affinity_70,
		Mage_Affinity_75,
		Mage_Affinity_80,
		Mage_Affinity_85,
		Mage_Affinity_90,
		Mage_Affinity_95,
		Mage_Affinity_100,
		Blacksmith_Affinity_3,
		Blacksmith_Affinity_5,
		Blacksmith_Affinity_7,
		Blacksmith_Affinity_9,
		Blacksmith_Affinity_10,
		Blacksmith_Affinity_15,
		Blacksmith_Affinity_20,
		Blacksmith_Affinity_25,
		Blacksmith_Affinity_30,
		Blacksmith_Affinity_35,
		Blacksmith_Affinity_40,
		Blacksmith_Affinity_45,
		Blacksmith_Affinity_50,
		Blacksmith_Affinity_55,
		Blacksmith_Affinity_60,
		Blacksmith_Affinity_65,
		Blacksmith_Affinity_70,
		Blacksmith_Affinity_75,
		Blacksmith_Affinity_80,
		Blacksmith_Affinity_85,
		Blacksmith_Affinity_90,
		Blacksmith_Affinity_95,
		Blacksmith_Affinity_100,
		Merchant_Affinity_2,
		Merchant_Affinity_4,
		Merchant_Affinity_5,
		Merchant_Affinity_6,
		Merchant_Affinity_8,
		Merchant_Affinity_10,
		Merchant_Affinity_15,
		Merchant_Affinity_20,
		Merchant_Affinity_25,
		Merchant_Affinity_30,
		Merchant_Affinity_35,
		Merchant_Affinity_40,
		Merchant_Affinity_45,
		Merchant_Affinity_50,
		Merchant_Affinity_55,
		Merchant_Affinity_60,
		Merchant_Affinity_65,
		Merchant_Affinity_70,
		Merchant_Affinity_75,
		Merchant_Affinity_80,
		Merchant_Affinity_85,
		Merchant_Affinity_90,
		Merchant_Affinity_95,
		Merchant_Affinity_100,
		Archer_Affinity_5,
		Archer_Affinity_10,
		Archer_Affinity_15,
		Archer_Affinity_20,
		Archer_Affinity_25,
		Archer_Affinity_30,
		Archer_Affinity_35,
		Archer_Affinity_40,
		Archer_Affinity_45,
		Archer_Affinity_50,
		Archer_Affinity_55,
		Archer_Affinity_60,
		Archer_Affinity_65,
		Archer_Affinity_70,
		Archer_Affinity_75,
		Archer_Affinity_80,
		Archer_Affinity_85,
		Archer_Affinity_90,
		Archer_Affinity_95,
		Archer_Affinity_100,
		Cleric_Affinity_5,
		Cleric_Affinity_10,
		Cleric_Affinity_15,
		Cleric_Affinity_20,
		Cleric_Affinity_25,
		Cleric_Affinity_30,
		Cleric_Affinity_35,
		Cleric_Affinity_40,
		Cleric_Affinity_45,
		Cleric_Affinity_50,
		Cleric_Affinity_55,
		Cleric_Affinity_60,
		Cleric_Affinity_65,
		Cleric_Affinity_70,
		Cleric_Affinity_75,
		Cleric_Affinity_80,
		Cleric_Affinity_85,
		Cleric_Affinity_90,
		Cleric_Affinity_95,
		Cleric_Affinity_100,
		Fighter_Affinity_5,
		Fighter_Affinity_10,
		Fighter_Affinity_15,
		Fighter_Affinity_20,
		Fighter_Affinity_25,
		Fighter_Affinity_30,
		Fighter_Affinity_35,
		Fighter_Affinity_40,
		Fighter_Affinity_45,
		Fighter_Affinity_50,
		Fighter_Affinity_55,
		Fighter_Affinity_60,
		Fighter_Affinity_65,
		Fighter_Affinity_70,
		Fighter_Affinity_75,
		Fighter_Affinity_80,
		Fighter_Affinity_85,
		Fighter_Affinity_90,
		Fighter_Affinity_95,
		Fighter_Affinity_100,
		Ninja_Affinity_5,
		Ninja_Affinity_10,
		Ninja_Affinity_15,
		Ninja_Affinity_20,
		Ninja_Affinity_25,
		Ninja_Affinity_30,
		Ninja_Affinity_35,
		Ninja_Affinity_40,
		Ninja_Affinity_45,
		Ninja_Affinity_50,
		Ninja_Affinity_55,
		Ninja_Affinity_60,
		Ninja_Affinity_65,
		Ninja_Affinity_70,
		Ninja_Affinity_75,
		Ninja_Affinity_80,
		Ninja_Affinity_85,
		Ninja_Affinity_90,
		Ninja_Affinity_95,
		Ninja_Affinity_100,
		Bard_Affinity_5,
		Bard_Affinity_10,
		Bard_Affinity_15,
		Bard_Affinity_20,
		Bard_Affinity_25,
		Bard_Affinity_30,
		Bard_Affinity_35,
		Bard_Affinity_40,
		Bard_Affinity_45,
		Bard_Affinity_50,
		Bard_Affinity_55,
		Bard_Affinity_60,
		Bard_Affinity_65,
		Bard_Affinity_70,
		Bard_Affinity_75,
		Bard_Affinity_80,
		Bard_Affinity_85,
		Bard_Affinity_90,
		Bard_Affinity_95,
		Bard_Affinity_100,
		Pirate_Affinity_5,
		Pirate_Affinity_10,
		Pirate_Affinity_15,
		Pirate_Affinity_20,
		Pirate_Affinity_25,
		Pirate_Affinity_30,
		Noble_Affinity_5,
		Noble_Affinity_10,
		Noble_Affinity_15,
		Noble_Affinity_20,
		Noble_Affinity_25,
		Noble_Affinity_30,
		Subtract_Affinity_Points,
		Advanced_Manager_Unlock,
		Purchase_First_Shop,
		Purchase_Forest_Shop,
		Purchase_Desert_Shop,
		Purchase_Snow_Shop,
		Purchase_Island_Shop,
		Unlock_Island_Shop,
		Unlock_Snow_Shop,
		Unlock_Desert_Shop,
		Beat_Desert_Area,
		Beat_Plains_Area,
		Beat_Mountain_Area,
		Beat_Snow_Area,
		Beat_Island_Area,
		Unlock_Forest_Dungeon,
		Unlock_Desert_Dungeon,
		Unlock_Plains_Dungeon,
		Unlock_Mountain_Dungeon,
		Unlock_Snow_Dungeon,
		Unlock_Island_Dungeon,
		Unlock_Another_Forest_Dungeon,
		Unlock_Another_Desert_Dungeon,
		Unlock_Another_Plains_Dungeon,
		Unlock_Another_Mountain_Dungeon,
		Unlock_Another_Snow_Dungeon,
		Unlock_Another_Island_Dungeon,
		Unlock_Mixed_Forest_Dungeon,
		Unlock_Mixed_Desert_Dungeon,
		Unlock_Mixed_Plains_Dungeon,
		Unlock_Mixed_Mountain_Dungeon,
		Unlock_Mixed_Snow_Dungeon,
		Unlock_Mixed_Island_Dungeon,
		Unlock_Desert_Area,
		Unlock_Plains_Area,
		Unlock_Mountain_Area,
		Unlock_Snow_Area,
		Unlock_Island_Area,
		Purchase_Pixel_Isle_Shop,
		Unlock_Pixel_Isle_Shop,
		Unlock_Pixel_Isle_Area,
		Unlock_More_Shops,
		Unlock_Park,
		Make_A_Friend,
		unlock_endlessbag,
		cave_endless_dungeon00,
		cave_endless_dungeon01,
		cave_endless_dungeon02,
		cave_endless_dungeon03,
		Place_Item,
		Upgrading_Tables,
		Upgrade_Table,
		Self_Action,
		Blacksmith_Crafting,
		Merchant_Selling,
		Decorate_Shops,
		Pet_Adoptions,
		Training_Grounds,
		Salvage_Equipment,
		Manage_Shops,
		Train_Friends,
		Unlock_Closet,
		Unlock_Bank,
		Unlock_Bulk_Bin,
		Unlock_Battle_Prepare,
		Try_Decoration_Contest,
		Badge_Explanation,
		Unlock_Recipe_Set_1,
		Unlock_Recipe_Set_2,
		Unlock_Recipe_Set_3,
		Unlock_Ingredient_Products_1,
		Unlock_Ingredient_Products_2,
		Unlock_Ingredient_Products_3,
		Unlock_Outfit_Set_1,
		Unlock_Outfit_Set_2,
		Unlock_Outfit_Set_3,
		Unlock_Shape_Bag,
		Unlock_Shape_Bag_2,
		Unlock_Medic_Bag,
		Unlock_Branded_Bag,
		Unlock_Daily_Bag,
		Unlock_Night_Bag,
		Unlock_Cross_Bag,
		Unlock_Full_Bag,
		Unlock_Shoe_Bag,
		Unlock_Fish_Bag,
		Unlock_Tote_Bag,
		Unlock_Decor_Set_4,
		Unlock_Decor_Set_5,
		Unlock_Decor_Set_6,
		Unlock_Decor_Set_7,
		Unlock_Decor_Set_8,
		Unlock_Decor_Set_9,
		Unlock_Decor_Set_10,
		Unlock_Feather_Recipes,
		Unlock_Horn_Recipes,
		Unlock_Paper_Recipes,
		Unlock_Stone_Recipes,
		Unlock_Fang_Recipes,
		Unlock_Silk_Recipes,
		Unlock_Cotton_Recipes,
		unlock_petal_recipes_misc,
		unlock_powder_recipes_misc,
		unlock_stone_recipes_misc,
		unlock_scale_recipes_misc,
		unlock_horn_recipes_misc,
		Unlock_Powder_Recipes,
		Unlock_Bone_Recipes,
		Unlock_String_Recipes,
		Unlock_Shell_Recipes,
		Unlock_Branch_Recipes,
		Unlock_Petal_Recipes,
		Unlock_Scale_Recipes,
		Unlock_Silver_Recipes,
		Unlock_Branch_Recipes_2,
		Unlock_Wool_Recipes_2,
		Unlock_Feather_Recipes_2,
		Unlock_Horn_Recipes_3,
		Unlock_Wool_Recipes_3,
		Unlock_Feather_Recipes_3,
		Unlock_Horn_Recipes_2,
		Unlock_Petal_Recipes_2,
		Unlock_Scale_Recipes_2,
		Unlock_Silk_Recipes_2,
		Unlock_Fang_Recipes_2,
		Unlock_Cotton_Recipes_2,
		Unlock_Stone_Recipes_2,
		Unlock_Powder_Recipes_2,
		Unlock_Bone_Recipes_2,
		Unlock_String_Recipes_2,
		Unlock_Shell_Recipes_2,
		unlock_pirate_recipes,
		unlock_sword_recipe_1,
		Unlock_Gold_Recipes,
		Unlock_Gossamer_Recipes,
		Unlock_Sapphire_Recipes,
		First_Time_Puzzle,
		Obtained_First_Item,
		First_Time_Shop,
		Built_First_Shelf,
		Unlock_Customer_Wave,
		Unlock_Polish_Rag,
		Unlock_Second_Shop,
		Contest_Event,
		Ending_Event,
		Decoration_Event,
		Payment_Event,
		Pay_Off_Student_Loan
	}
	#endregion

	#region Values that are not enums
	/// <summary>
	/// Worlds are string ids. A fixture whose world cell is blank (read as null) is bound to none.
	/// </summary>
	public static class World
	{
		/// <summary>
		/// A const null: comparing a world id with == None is a null test, and calling a method on
		/// World.None throws NullReferenceException.
		/// </summary>
		public const string None = null;
	}

	/// <summary>
	/// GuiGlobals keeps its mode as a MenuButton; Normal is no special mode.
	/// </summary>
	public static class GuiMode
	{
		/// <summary>
		/// A const of the enum type, so it can be used in switch cases and as a default parameter.
		/// </summary>
		public const MenuButton Normal = MenuButton.None;
	}

	/// <summary>
	/// Lower-case "rrggbb" hair colours for character creation and the closet; the first is the
	/// default character's.
	/// </summary>
	public static readonly List<string> HairColors = new List<string>
	{
		"734d46", "2b2118", "5a3825", "a0522d", "c68642", "e6c27a", "d9d9d9", "b03a2e", "3c5a99", "6b8e23"
	};

	/// <summary>
	/// Seconds between customer calls, advertising waves and polishes before upgrades shorten them,
	/// and the floor that no upgrade goes below.
	/// </summary>
	public const float Call_Base_Interval = 30f;
	/// <summary>
	/// Advertising waves start from the same 30 seconds as customer calls.
	/// </summary>
	public const float Call_Base_WaveInterval = 30f;
	public const float Call_Base_PolishInterval = 15f;
	/// <summary>
	/// With a 30-second base an upgrade can take off at most 25 seconds; with the 15-second polish
	/// base, at most 10.
	/// </summary>
	public const float Call_Base_Interval_Minimum = 5f;

	/// <summary>
	/// Twelve entries, index 0 to 11: GetMonthName(11) gives "Dec", and 12 or -1 throws
	/// IndexOutOfRangeException.
	/// </summary>
	static readonly string[] _monthNames = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
	#endregion

	#region Lookups from the data tables' strings
	/// <summary>
	/// Matches an enum name in any letter case, with spaces read as underscores ("Front Mat" gives
	/// Front_Mat); anything else, null included, gives the fallback.
	/// </summary>
	static T _ParseEnum<T>(string s, T fallback)
	{
		// Checked first because Trim and Replace below would throw on null.
		if (s == null)
		{
			return fallback;
		}
		// Trim clears only the ends; each inner space becomes its own '_', so "Front  Mat" with
		// two spaces gives "Front__Mat" and falls back, and tabs inside are left as they are.
		string key = s.Trim().Replace(' ', '_');
		// A fresh scan of all names on each call, so cost grows with the enum's size, large for
		// UnlockId.
		foreach (string name in Enum.GetNames(typeof(T)))
		{
			// Ordinal ignore-case: "gravity_up" and "GRAVITY_UP" both match Gravity_Up; a numeric
			// string such as "3" never matches a name, so it gives the fallback where Enum.Parse
			// alone would accept it.
			if (string.Equals(name, key, StringComparison.OrdinalIgnoreCase))
			{
				// Parsing the matched declared name, not the input, so it cannot fail; an alias
				// name returns the aliased value.
				return (T)Enum.Parse(typeof(T), name);
			}
		}
		return fallback;
	}

	/// <summary>
	/// Each wrapper's fallback is what a blank, null or misspelled cell turns into; most use None
	/// or Not_Found, the rest a real member.
	/// </summary>
	public static AgeGroup GetAgeGroupEnum(string s) { return _ParseEnum(s, AgeGroup.None); }
	public static Badge GetBadgeEnum(string s) { return _ParseEnum(s, Badge.Not_Found); }
	public static CharacterAttribute GetCharacterAttributeEnum(string s) { return _ParseEnum(s, CharacterAttribute.None); }
	public static CharacterType GetCharacterTypeEnum(string s) { return _ParseEnum(s, CharacterType.None); }
	public static ConsumeType GetConsumeTypeEnum(string s) { return _ParseEnum(s, ConsumeType.Attack); }
	public static DecorationCategory GetDecorationCategoryEnum(string s) { return _ParseEnum(s, DecorationCategory.Roof); }
	public static DungeonEffect GetDungeonTypeEnum(string sprite) { return _ParseEnum(sprite, DungeonEffect.Normal); }
	public static FixtureType GetFixtureTypeEnum(string s) { return _ParseEnum(s, FixtureType.None); }
	public static HeroClass GetHeroClassEnum(string s) { return _ParseEnum(s, HeroClass.None); }
	public static PetType GetPetTypeEnum(string s) { return _ParseEnum(s, PetType.None); }
	public static PieceType GetPieceTypeEnum(string s) { return _ParseEnum(s, PieceType.e0_1x1_ingredient); }
	public static ProductCategory GetProductCategoryEnum(string s) { return _ParseEnum(s, ProductCategory.Other); }
	public static RevealMessageType GetRevealMessageTypeEnum(string s) { return _ParseEnum(s, RevealMessageType.Popup); }
	public static RewardCategory GetRewardCategoryEnum(string s) { return _ParseEnum(s, RewardCategory.Resource); }
	public static SellablesCategory GetSellableTypeEnum(string s) { return _ParseEnum(s, SellablesCategory.Other); }

	/// <summary>
	/// Event ids read "&lt;category&gt;_event", e.g. "decoration_event".
	/// </summary>
	public static EventCategory GetEventCategory(string s)
	{
		// Replace is case-sensitive and removes every "_event", so "Decoration_Event" keeps its
		// suffix and gives Default, while "decoration_event" gives Decoration.
		return _ParseEnum(s == null ? null : s.Replace("_event", string.Empty), EventCategory.Default);
	}

	/// <summary>
	/// Birds fly; the tumbleweed rolls along the ground.
	/// </summary>
	public static ClickableType GetClickableTypeEnum(string id)
	{
		// An exact, case-sensitive test: "tumbleweed" and null are both Flying.
		return id == "Tumbleweed" ? ClickableType.Ground : ClickableType.Flying;
	}
	#endregion

	#region Names
	/// <summary>
	/// An animators table skin entry is a clip name; its sprite is the clip's first frame,
	/// "Skin_Fair00" giving "Skin_Fair00_00".
	/// </summary>
	public static string GetAnimatorSprite(string animator)
	{
		// String concatenation treats null as empty, so a null animator gives "_00".
		return animator + "_00";
	}

	/// <summary>
	/// The clip of a skin sprite: the name less its "_nn" frame number.
	/// </summary>
	public static string GetAnimatorByString(string skinId)
	{
		// The last '_' marks the frame: "Skin_Fair00_00" has it at index 11 and gives
		// "Skin_Fair00".
		int frame = skinId.LastIndexOf('_');
		// A name with no '_' is returned whole, but a clip name without its frame loses its own
		// last part ("Skin_Fair00" gives "Skin"); null throws at LastIndexOf.
		return frame < 0 ? skinId : skinId.Substring(0, frame);
	}

	/// <summary>
	/// Badge names are sprite names, so this gives the sprite; Not_Found gives "Not_Found".
	/// </summary>
	public static string GetBadgeString(Badge b) { return b.ToString(); }
	public static string GetDecorationStyleString(DecorationStyle style) { return style.ToString(); }
	public static string GetDungeonTypeString(DungeonEffect effect) { return effect.ToString(); }
	public static string GetHeroClassString(HeroClass c) { return c.ToString(); }

	/// <summary>
	/// 0 is Monday; callers compare with "Sat" and "Sun".
	/// </summary>
	public static string GetDayName(int day) { return ((Days)day).ToString(); }

	/// <summary>
	/// Months count from 0, January.
	/// </summary>
	public static string GetMonthName(int month) { return _monthNames[month]; }

	public static string GetHeroClassStringPluralFromClass(HeroClass c)
	{
		// Only Actress is irregular; every other class appends "s" to its enum name, e.g. Ninja
		// gives "Ninjas".
		return c == HeroClass.Actress ? "Actresses" : c + "s";
	}

	/// <summary>
	/// The id is a character id such as "warrior00", whose letters name the class. Lower case
	/// unless capitalized.
	/// </summary>
	public static string GetHeroClassStringPluralFromId(string id, bool capitalized)
	{
		// TrimEnd drops every trailing digit, so "warrior00" gives "warrior", which parses
		// case-insensitively to Warrior and yields "Warriors", lower-cased to "warriors" unless
		// capitalized.
		string plural = GetHeroClassStringPluralFromClass(GetHeroClassEnum(id.TrimEnd("0123456789".ToCharArray())));
		return capitalized ? plural : plural.ToLower();
	}

	/// <summary>
	/// The companion skill that FollowerManager gives each class in battle, "Name: what it does".
	/// </summary>
	public static string GetHeroClassSkillName(HeroClass c)
	{
		// Only the eight combat classes have skills; Blacksmith, Merchant, the nobles and the rest
		// reach the default text.
		switch (c)
		{
			case HeroClass.Warrior: return "Block: may block an enemy's attack";
			case HeroClass.Mage: return "Heal Boost: strengthens your healing";
			case HeroClass.Archer: return "Forage: may take an ingredient from a defeated enemy";
			case HeroClass.Cleric: return "Heal: restores your health now and then";
			case HeroClass.Fighter: return "Double Damage: may double your damage";
			case HeroClass.Ninja: return "Instant Kill: may defeat an enemy at once";
			case HeroClass.Bard: return "Inspire: raises your damage, more so when you are hurt";
			case HeroClass.Pirate: return "Junk to Gold: turns junk into gold";
			default: return "None: no battle skill";
		}
	}

	public static string GetHeroClassSkillNameOnly(HeroClass c)
	{
		// Keeps the text before the first ':', e.g. "Block" or "None".
		return GetHeroClassSkillName(c).Split(':')[0];
	}

	/// <summary>
	/// Shown as "{0} Tile".
	/// </summary>
	public static string GetGridTileTypeString(GridTileType t)
	{
		// eNormal and any unnamed code both reach the default and read "Normal Tile" when shown.
		switch (t)
		{
			case GridTileType.eEmpty: return "Blocked";
			case GridTileType.eWarpBack: return "Warp Back";
			case GridTileType.eCountMultiplier: return "x2";
			case GridTileType.eCountMultiplierx3: return "x3";
			case GridTileType.eCountMultiplierx4: return "x4";
			case GridTileType.eCountMultiplierx5: return "x5";
			case GridTileType.eConvertToGold50: return "50% Gold";
			case GridTileType.eConvertToGold75: return "75% Gold";
			case GridTileType.eConvertToGold100: return "100% Gold";
			case GridTileType.eClearAllIfOccupied: return "Clear All";
			default: return "Normal";
		}
	}

	/// <summary>
	/// Bag tiles: blocked ones are clear, normal ones white, multipliers green to blue, gold
	/// tiles yellow to orange and the clear-all tiles red.
	/// </summary>
	public static Color GetTileColor(GridTileType t)
	{
		switch (t)
		{
			// Alpha 0 makes a blocked tile invisible; the three-argument Color constructors below
			// set alpha to 1, so every other tile is opaque.
			case GridTileType.eEmpty: return new Color(0f, 0f, 0f, 0f);
			case GridTileType.eWarpBack: return new Color(0.75f, 0.55f, 1f);
			case GridTileType.eCountMultiplier: return new Color(0.6f, 1f, 0.6f);
			case GridTileType.eCountMultiplierx3: return new Color(0.4f, 0.9f, 0.5f);
			case GridTileType.eCountMultiplierx4: return new Color(0.4f, 0.8f, 1f);
			case GridTileType.eCountMultiplierx5: return new Color(0.3f, 0.55f, 1f);
			case GridTileType.eConvertToGold50: return new Color(1f, 0.95f, 0.55f);
			case GridTileType.eConvertToGold75: return new Color(1f, 0.85f, 0.35f);
			case GridTileType.eConvertToGold100: return new Color(1f, 0.7f, 0.15f);
			case GridTileType.eClearAllIfOccupied: return new Color(1f, 0.45f, 0.45f);
			default: return Color.white;
		}
	}
	#endregion
}
