// Stand-in for NGUI's UIGrid: lays out its active children in fixed-size cells, now or on its next Update.
using UnityEngine;

/// <summary>
/// A grid of equal cells. Its active children, in the hierarchy's order, are placed in one row,
/// <see cref="CellWidth"/> apart; each keeps its z.
/// </summary>
public class UIGrid : MonoBehaviour
{
	private const float CellWidth = 200f;

	/// <summary>Set to lay the children out on the next Update.</summary>
	public bool repositionNow;

	public void Reposition()
	{
		int x = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			child.localPosition = new Vector3(CellWidth * x++, 0f, child.localPosition.z);
		}
	}

	private void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
}
