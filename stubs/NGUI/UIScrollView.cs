// Stand-in for NGUI's UIScrollView: a scrolled, clipped panel; nothing is clipped or scrolled here.
using UnityEngine;

/// <summary>A scroll view; its content stays where the grid or table inside it put it.</summary>
public class UIScrollView : MonoBehaviour
{
	/// <summary>Scrolls back to the start; the content is never scrolled here, so there is nothing to undo.</summary>
	public void ResetPosition()
	{
	}
}
