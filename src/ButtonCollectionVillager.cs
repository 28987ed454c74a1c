using UnityEngine;

/// <summary>
/// An entry of the collections pane for villagers, recipes and pets: the texts of
/// ButtonCollectionBase with a 2D Toolkit picture from the given sprite collection. The pane
/// passes which of its lists the entry belongs to; the entry looks the same in each.
/// </summary>
public class ButtonCollectionVillager : ButtonCollectionBase
{
	public void SetInfo(string id, string topText, string desc, Constants.CollectionButton type, tk2dSpriteCollectionData collection, string spriteName, string extraText, GenericCallback<string> clickCallback)
	{
		_SetTexts(id, topText, desc, extraText, clickCallback);

		tk2dSprite sprite = transform.Find("Graphic").GetComponent<tk2dSprite>();
		sprite.SetSprite(collection, spriteName);
	}
}
