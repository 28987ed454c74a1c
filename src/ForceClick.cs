/*
 * When the object is released after a press, shows a tooltip picked at random from Messages, and
 * hides the tooltip when the pointer leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForceClick : MonoBehaviour
{
	public List<string> Messages = new List<string>();

	void Start()
	{

	}

	void Update()
	{
	}

	void OnPress(bool isPressed)
	{
		if (isPressed == false)
		{
			string message = Messages[Random.Range(0, Messages.Count)];
			
			// Null or empty entries show no tooltip.
			if (message != null && message != string.Empty)
			{
				GuiGlobals.Instance.Force2DTooltipAlpha(message, HelperGlobals.Instance.GetExtraCameraWorldPos(new Vector3(0, 40, 0)));
			}
		}
	}

	void OnHover(bool isOver)
	{
		if (isOver)
		{
			
		}
		else
		{
			GuiGlobals.Instance.ForceHide2DTooltip();
		}
	}
}
