/*
 * Plain data record of one shelf: id, level, grid position, flags, durability, item and boost
 * lists.
 */
using UnityEngine;

using System.Collections.Generic;

public class ShelfStruct
{
	public string shelfId;
	public int shelfLevel;
	public int shelfGridLocX;
	public int shelfGridLocY;
	public bool isMovable;
	public float durability;
	public bool isInStorage;

	public List<ShelfItemStruct> shelfItems;
	public List<BoostStruct> shelfBoosts;
}
