// Stand-in for NGUI's UISprite: a widget that keeps the name of the atlas sprite it shows (there is no atlas here).
/// <summary>An atlas sprite widget; the sprite name is kept as set.</summary>
public class UISprite : UIWidget
{
	public string spriteName;

	/// <summary>Sizes the widget to its sprite's pixels; the placeholder art has no size, so the widget keeps its own.</summary>
	public void MakePixelPerfect()
	{
	}
}
