/*
 * Holds, for one reference id, lists of hair, clothing, accessory and skin options, and hands out
 * one entry either at random or by index. Index lookups fall back to the first entry when the
 * index is past the end, and skin lookups also pass the chosen name through
 * Constants.GetAnimatorSprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorData
{
	public string _ref_id;
	protected List<string> _hair, _clothing, _accessories, _skin;

	public AnimatorData (string ref_id, string hair, string clothing, string accessories, string skin)
	{
		this._ref_id = ref_id;
		// Each option string goes through HelperGlobals.ParseList with ';' as the separator.
		this._hair = HelperGlobals.Instance.ParseList (hair, ';');
		this._clothing = HelperGlobals.Instance.ParseList (clothing, ';');
		this._accessories = HelperGlobals.Instance.ParseList (accessories, ';');
		this._skin = HelperGlobals.Instance.ParseList (skin, ';');
	}

	public string GetRandomSkin()
	{
		if (_skin.Count > 0) {
			// The int overload of Random.Range excludes its upper bound, so with 3 skins this
			// picks index 0, 1 or 2.
			return _skin [UnityEngine.Random.Range (0, _skin.Count)];
		}
		return null;
	}

	public string GetRandomClothing()
	{
		return _clothing [UnityEngine.Random.Range (0, _clothing.Count)];
	}

	public string GetRandomHair()
	{
		return _hair [UnityEngine.Random.Range (0, _hair.Count)];
	}

	public string GetSkinByIndex(int n)
	{
        string spriteName = null;
		// An index at or past the end, e.g. n = 5 with 3 skins, falls back to the first skin.
		if (_skin.Count <= n) {
            spriteName = _skin [0]; 
        }
		else {
            spriteName = _skin [n];
        }
        return Constants.GetAnimatorSprite(spriteName);
	}

	public string GetHairByIndex(int n)
	{
		if (_hair.Count <= n) {
			return _hair [0]; 
		}
		else {
			return _hair [n];
		}
	}

	public string GetClothingByIndex(int n)
	{
		if (_clothing.Count <= n) {
			return _clothing [0]; 
		}
		else {
			return _clothing [n];
		}
	}

	public List<string> GetSkin()
	{
		return _skin;
	}

	public List<string> GetClothing()
	{
		return _clothing;
	}

	public List<string> GetHair()
	{
		return _hair;
	}
}
