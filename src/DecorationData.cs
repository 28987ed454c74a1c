/*
 * Describes a decoration item built from text fields: the category becomes a DecorationCategory,
 * the effects are split on ';', and the points form a string-to-int table split on ';' and ':'.
 * The "hide_hair" effect is pulled out into a flag, the sprite also serves as the outfit id, and
 * the point getters return 0 for absent keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DecorationData : BaseItemData {
    public Constants.DecorationCategory Type;
    public List<string> Effects;
    public Dictionary<string, int> Points;
    public string World;

    private string _outfit;
    private bool _hideHair;

    public DecorationData(string category, string sprite, string name, string desc, int cost, string unlock, string effects, string world, string points) 
        : base(category, sprite, name, desc, cost, unlock){

        this.Type = Constants.GetDecorationCategoryEnum(category);
        
        this.Effects = new List<string>();

        this.Effects = HelperGlobals.Instance.ParseList(effects, ';'); 
        // Remove takes out only the first "hide_hair", so a duplicate entry stays in Effects.
        if (Effects.Contains("hide_hair")){
            _hideHair = true;
            Effects.Remove("hide_hair");
        }

        this.World = world;

        this.Points = new Dictionary<string, int>();
        this.Points = HelperGlobals.Instance.ParseStringIntTable(points, false, ';', ':');

        this._outfit = sprite;
    }

    public string GetOutfitId(){
        string ret = _outfit;
        // An outfit id ending in '_' is completed with the player's gender, so "Outfit_03_"
        // becomes "Outfit_03_M" for 'm' and "Outfit_03_F" for any other gender.
        if (Type == Constants.DecorationCategory.Outfit && _outfit[_outfit.Length-1] == '_'){
            ret = (PlayerGlobals.Instance.GetPlayerGender() == 'm')? _outfit + 'M': _outfit + 'F';
        }
        return ret;
    }

    public int GetAttackPoints(){
        if (!Points.ContainsKey("attack"))
            return 0;
        return Points["attack"];
    }

    public int GetDefensePoints(){
        if (!Points.ContainsKey("defense"))
            return 0;
        return Points["defense"];
    }

    public int GetGoldPoints() {
        if (!Points.ContainsKey("gold"))
            return 0;
        return Points["gold"];
    }

    public int GetCharmPoints() {
        if (!Points.ContainsKey("charm"))
            return 0;
        return Points["charm"];
    }

    public bool HideHair(){
        return this._hideHair;
    }

    public bool HasEffect(string s, bool b)
    {
		if (Effects.Count > 0)
            return Effects.Contains(s);
        return false;
    }
}
