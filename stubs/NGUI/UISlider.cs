// Stand-in for NGUI's UISlider: a progress bar the player can drag (there is no dragging here).
/// <summary>A slider; it is a progress bar with its value.</summary>
public class UISlider : UIProgressBar
{
}
