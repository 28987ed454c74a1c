/// <summary>
/// A callback handed three values of one type.
/// </summary>
public delegate void GenericCallbackTriple<T>(T a, T b, T c);
