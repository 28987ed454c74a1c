// Stand-in for NGUI's UITable: lays out its active children by their widgets' sizes on its next Update.
using UnityEngine;

/// <summary>
/// A table. Its active children, in the hierarchy's order, are placed left to right in rows of
/// <see cref="columns"/> (0: one row); each cell is as wide and each row as tall as the child's
/// widget (none: 0), plus <see cref="padding"/> on each side. Each child keeps its z.
/// </summary>
public class UITable : MonoBehaviour
{
	/// <summary>Cells per row, as the prefab sets it; 0 puts them all on one row.</summary>
	public int columns;

	public Vector2 padding = Vector2.zero;

	/// <summary>Set to lay the children out on the next Update.</summary>
	public bool repositionNow;

	private void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			_Reposition();
		}
	}

	private void _Reposition()
	{
		float x = 0f;
		float y = 0f;
		float rowHeight = 0f;
		int column = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			UIWidget widget = child.GetComponent<UIWidget>();
			float w = widget == null ? 0f : widget.width;
			float h = widget == null ? 0f : widget.height;
			child.localPosition = new Vector3(x + padding.x, y - padding.y, child.localPosition.z);
			x += w + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, h + padding.y * 2f);
			if (columns > 0 && ++column >= columns)
			{
				column = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}
}
