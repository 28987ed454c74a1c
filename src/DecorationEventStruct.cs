/*
 * Holds a decoration event's category, texts, date, style, key, value and reward; firing does
 * nothing.
 */
using UnityEngine;

public class DecorationEventStruct : EventStruct {
	public string LongDescription;
	int _points = 0;

	public string Key;
	public int Value;
	public string Reward;
	public Constants.DecorationStyle Style;

	public DecorationEventStruct(string category, string title, string description, int month, int day, Constants.DecorationStyle style, string key, int value, string rewardId) {
		_id = category;
		Description = title;
		LongDescription = description;
		Month = month;
		Day = day;
		// Year -1 makes IsOnDay match this event in every year.
		Year = -1;
		Key = key;
		Reward = rewardId;
		Style = style;
		Value = value;

		EventType = Constants.GetEventCategory(category);
	}

	public string GetCategoryString() {
		return _id;
	}

	public int GetPointsNeeded() {
		// The points needed double each game year: year 0 needs 2 and year 3 needs 16, clamped to
		// 2..999.
		float pts = Mathf.Pow(2f, (float)(PlayerGlobals.Instance.GetGameTime().Year + 1));
		return Mathf.Clamp(Mathf.RoundToInt(pts), 2, 999);
	}

	public override void FireEvent() {
	}
}
