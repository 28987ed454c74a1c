/// <summary>
/// A callback handed an id and a number, such as the answer chosen in a message.
/// </summary>
public delegate void CustomCallbackStringInt(string id, int value);
