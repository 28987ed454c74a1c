/*
 * Describes one dungeon from text fields: background and ground ids, props, enemies, boss, normal
 * and special drops, timing and level values, drop count bounds, a treasure table and an enemy
 * count. The sprite gives the DungeonEffect type and the category gives the unlock id. The methods
 * pick random drops, enemies and treasures with UnityEngine.Random and build a WorldDataStyle.
 */
using System;
using System.Collections.Generic;

public class DungeonData : BaseItemData{

	public string background;
	public string ground;
	public int decay_speed;

	public List<string> props;
	public List<string> enemies;
	public string boss;
	public List<string> drops;
    public List<string> special_drops;

    public Constants.DungeonEffect DungeonType;
    public int Duration;
    public int Level;
    public int MinDropCount = 1;
    public int MaxDropCount = 4;
    public Constants.UnlockId UnlocksThis;
    public int EnemyCount = 5;
    public int Speed;
    public Dictionary<string, int> Treasures;

	public DungeonData(string category, string sprite, string name, string desc, int cost, string unlock, string background, string ground,
	                   string props, int decay_speed, string enemies, string boss, string drops, string special_drops,
	                   int duration, int level, int speed, int min, int max, string treasures, int enemy_ct)
		:base(category, sprite, name, desc, cost, unlock){
		this.background = background;
		this.decay_speed = decay_speed;
		this.ground = ground;

		this.props = HelperGlobals.Instance.ParseList (props, ';');
		this.enemies = HelperGlobals.Instance.ParseList (enemies, ';');
		
		this.boss = boss;
		this.drops = HelperGlobals.Instance.ParseList (drops, ';');
        this.special_drops = HelperGlobals.Instance.ParseList(special_drops, ';');

        if (sprite != null) {
            this.DungeonType = Constants.GetDungeonTypeEnum(sprite);
        }

        Duration = duration;
        Level = level;
        Speed = speed;
        MinDropCount = min;
        MaxDropCount = max;

        Treasures = HelperGlobals.Instance.ParseStringIntTable(treasures, false, ';', ':');
        EnemyCount = enemy_ct;

        UnlocksThis = DataGlobals.Instance.GetUnlockIdEnum(category);
    }

	public string GetRandomEquipmentId(){
        if (drops.Count > 0) {
		    // The integer Random.Range leaves out its upper bound, so with 3 drops the index is 0,
		    // 1 or 2, and an empty drops list falls back to a droppable chosen by PlayerGlobals.
		    return drops [UnityEngine.Random.Range (0, drops.Count)];
        }
        else {
            return PlayerGlobals.Instance.GetRandomDroppable();
        }
	}

    public EquipmentData GetRandomEquipment()
    {
        return DataGlobals.Instance.GetEquipmentById(GetRandomEquipmentId());
    }

    public string GetBossId(){
		return this.boss;
	}

	public string GetRandomEnemyId(){
		string enemyId = this.enemies [UnityEngine.Random.Range (0, enemies.Count)];
		return enemyId;
	}

	public WorldDataStyle GetStyleConversion(){
        // Uses the first drop, the first enemy and the first prop, puts that prop in two slots,
        // and passes null for two others.
        WorldDataStyle combatStyle =  new WorldDataStyle(this.background, this.ground, this.drops[0], this.boss, null, null, this.enemies[0], props[0], props[0]);
        return combatStyle;
	}

	public string GetRandomTreasure()
    {
		if (Treasures.Count > 0)
        {
			List<string> keys = new List<string>(Treasures.Keys);
			// Keys are copied into a list so one can be picked by index, and each key is equally
			// likely because its int value is not used as a weight.
			return keys[UnityEngine.Random.Range (0, keys.Count)];
		}

        return null;
	}
}
