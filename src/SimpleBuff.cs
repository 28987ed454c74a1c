/*
 * Holds a buff's id, its amount, and a duration that defaults to 5.
 */
using UnityEngine;

public class SimpleBuff {

	public string id;
	public float amount;
	public float duration = 5;
}
