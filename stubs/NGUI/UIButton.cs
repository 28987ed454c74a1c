// Stand-in for NGUI's UIButton: on the OnClick message that NGUI's camera sends, it runs its onClick delegates while enabled.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A clickable button. It is enabled while the component is and its collider is (a button the
/// camera can't hit can't be clicked); switching it off switches the collider off, or the
/// component when it has no collider.
/// </summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>The button whose onClick is running; a click inside it starts no second one.</summary>
	private static UIButton _current;

	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider col = GetComponent<Collider>();
			return col != null && col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
			else
			{
				enabled = value;
			}
		}
	}

	/// <summary>Sent by the camera on press and release; a button changes only its look, which isn't drawn here.</summary>
	protected virtual void OnPress(bool isPressed)
	{
	}

	protected virtual void OnClick()
	{
		if (_current == null && isEnabled)
		{
			_current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				_current = null;
			}
		}
	}
}
