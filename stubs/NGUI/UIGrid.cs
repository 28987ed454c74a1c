// Stand-in for NGUI's UIGrid: lays out its active children in fixed-size cells, now or on its next Update.
using UnityEngine;

/// <summary>
/// A grid of equal cells. Its active children, in the hierarchy's order, are placed left to right
/// <see cref="cellWidth"/> apart and, when <see cref="maxPerLine"/> is set, in rows
/// <see cref="cellHeight"/> apart downwards; each keeps its z.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Cells per row, as the prefab sets it; 0 puts them all on one row.</summary>
	public int maxPerLine;

	/// <summary>Set to lay the children out on the next Update.</summary>
	public bool repositionNow;

	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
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
