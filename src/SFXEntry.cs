/// <summary>
/// Sound effect settings.
/// </summary>
public class SFXEntry
{
	/// <summary>
	/// The layer a sound effect plays on; None is layer 0, where effects overlap.
	/// </summary>
	public static class Place
	{
		public const int None = 0;
	}
}
