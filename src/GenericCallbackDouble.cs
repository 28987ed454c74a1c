/// <summary>
/// A callback handed two values of one type, such as a grid cell's column and row.
/// </summary>
public delegate void GenericCallbackDouble<T>(T a, T b);
