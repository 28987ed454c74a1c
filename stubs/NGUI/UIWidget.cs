// Stand-in for NGUI's UIWidget: the colour, depth and size that a label or sprite keeps (nothing is drawn here).
using UnityEngine;

/// <summary>The base of labels and sprites: what is set on it is kept, and read by grids and tables.</summary>
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}
