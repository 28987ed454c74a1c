/*
 * Keeps a consumable's augments twice, once keyed by the raw strings split on ';' and ':' and once
 * keyed by ConsumeType, and answers lookups from either table with 0 for a missing key.
 */
using UnityEngine;
using System.Collections.Generic; 

public class ConsumePower : BaseItemData{

	protected Dictionary <string, int> _augments; 
    protected Dictionary<Constants.ConsumeType, int> _augmentTable; 

    public ConsumePower(string category, string sprite, string name, string desc, int cost, string unlock, string augments) 
		:base(category, sprite, name, desc, cost, unlock)
	{
		_augments = HelperGlobals.Instance.ParseStringIntTable (augments, false, ';', ':'); 
        _augmentTable = new Dictionary<Constants.ConsumeType, int>(); 
        foreach (KeyValuePair<string, int> kvp in _augments) { 
            // Add throws if two string keys convert to the same ConsumeType, so each key in the
            // text must map to its own enum value.
            _augmentTable.Add(Constants.GetConsumeTypeEnum(kvp.Key), kvp.Value); 
        }
	}

	public Dictionary <string, int> GetAugments(){
		return this._augments; 
	}

	public int ReturnAugmentValue(string augmenttype){
		if (_augments.ContainsKey (augmenttype))
			return _augments [augmenttype]; 
		return 0; 
	}

    public Dictionary<Constants.ConsumeType, int> GetAugmentTable() { 
        return this._augmentTable; 
    }

    public int ReturnAugmentValue(Constants.ConsumeType augmenttype) { 
        if (_augmentTable.ContainsKey(augmenttype)) 
            return _augmentTable[augmenttype]; 
        return 0; 
    }
}
