// Stand-in for NGUI's UITable: lays out its active children by their widgets' sizes on its next Update.
using UnityEngine;

/// <summary>
/// A table. Its active children, in the hierarchy's order, are placed left to right in one row,
/// each cell as wide as the child's widget (none: 0). Each child keeps its z.
/// </summary>
public class UITable : MonoBehaviour
{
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
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			UIWidget widget = child.GetComponent<UIWidget>();
			child.localPosition = new Vector3(x, 0f, child.localPosition.z);
			x += widget == null ? 0f : widget.width;
		}
	}
}
