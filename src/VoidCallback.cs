/// <summary>
/// A callback with no arguments: window closes, fades, finished tweens.
/// </summary>
public delegate void VoidCallback();
