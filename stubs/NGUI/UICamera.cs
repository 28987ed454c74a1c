// Stand-in for NGUI's UICamera: the camera that turns mouse input into messages sent to the object under the pointer.
using UnityEngine;

/// <summary>
/// There is no mouse here, so input comes through <see cref="Click"/>: it sends the object the
/// messages NGUI's camera sends for a click on it (OnPress(true), OnPress(false), OnClick), by
/// name, with <see cref="currentTouchID"/> telling which button it was.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The button of the event being sent: -1 left, -2 right, -3 middle.</summary>
	public static int currentTouchID = -1;

	/// <summary>
	/// Clicks the object with a mouse button (-1 left, -2 right), as the camera does when the
	/// object's collider is under the pointer (an inactive object gets no message).
	/// </summary>
	public static void Click(GameObject target, int touchID = -1)
	{
		int previous = currentTouchID;
		currentTouchID = touchID;
		try
		{
			target.SendMessage("OnPress", true);
			target.SendMessage("OnPress", false);
			target.SendMessage("OnClick");
		}
		finally
		{
			currentTouchID = previous;
		}
	}
}
