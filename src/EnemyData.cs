/*
 * Holds an enemy's animator, hit points, attack and tint color, and passes the shared item fields
 * to BaseItemData.
 */
using UnityEngine;

public class EnemyData : BaseItemData{

	public string animator;

	public int hp; 
	public int attack; 

    public Color TintColor;

    public EnemyData(string category, string sprite, string name, string desc, int cost, string unlock, string animator, int hp, int attack, string tint)
		:base(category, sprite, name, desc, cost, unlock)
	{
        this.animator = animator;
		this.hp = hp;
		this.attack = attack;

        // A null tint falls back to Color.white, and any other string goes through HexToColor.
        if (tint != null) {
            this.TintColor = (Color)HelperGlobals.Instance.HexToColor(tint);
        }
        else {
            this.TintColor = Color.white;
        }
	}
}
