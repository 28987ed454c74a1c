/*
 * Adds no members to ColliderCallbackObject and behaves as its base.
 */
using UnityEngine;

public class ButtonImageObject : ColliderCallbackObject {
	
}
