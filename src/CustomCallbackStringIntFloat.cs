/// <summary>
/// A list button's click: the item's id, level and duration.
/// </summary>
public delegate void CustomCallbackStringIntFloat(string id, int level, float duration);
