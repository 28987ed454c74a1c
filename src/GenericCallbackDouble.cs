/// <summary>
/// A callback handed two values of one type, such as an item's id and its sprite.
/// </summary>
public delegate void GenericCallbackDouble<T>(T a, T b);
