/// <summary>
/// A callback handed an id and a number, such as an entered quantity or a chosen answer.
/// </summary>
public delegate void CustomCallbackStringInt(string id, int value);
