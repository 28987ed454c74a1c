/// <summary>
/// A callback handed one value, such as a clicked id.
/// </summary>
public delegate void GenericCallback<T>(T value);
