/*
 * Badge item data that adds a character attribute looked up from the category and a badge type,
 * which defaults to Adventurer when the type string is null or empty.
 */
using System;

public class BadgeData : BaseItemData {
	public Constants.CharacterAttribute Attribute;
	public Constants.Badge BadgeType;

	public BadgeData(string category, string sprite, string name, string desc, int cost, string unlock, string bType) : base (category,sprite,name,desc,cost,unlock)
	{
        Attribute = Constants.GetCharacterAttributeEnum(category);
        if ( bType == null || bType == string.Empty) {
            BadgeType = Constants.Badge.Adventurer;
        } else {
            BadgeType = Constants.GetBadgeEnum(bType);
        }
	}
}
