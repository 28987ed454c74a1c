/*
 * Forwards NGUI hover enter and exit events to two callbacks, passing along the id stored with
 * them; a callback left null is skipped.
 */
using UnityEngine;

public class HoverScript : MonoBehaviour
{
	private GenericCallback<string> _hoverCallback;
	private GenericCallback<string> _hoverOutCallback;

	public string _id;

	public void SetHoverCallbacks(string id, GenericCallback<string> hover, GenericCallback<string> hoverOut)
	{
		_id = id;
		_hoverCallback = hover;
		_hoverOutCallback = hoverOut;
	}

	void OnHover(bool isOver)
	{
		if (isOver)
		{
			if (_hoverCallback != null)
			{
				_hoverCallback(_id);
			}
		}
		else
		{
			if (_hoverOutCallback != null)
			{
				_hoverOutCallback(_id);
			}
		}
	}
}
