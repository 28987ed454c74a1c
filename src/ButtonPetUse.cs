/*
 * A UIButton that also carries a pet and a power name for whoever handles its events.
 */
using UnityEngine;

public class ButtonPetUse : UIButton {
	public PetScript thisPet;
	public string thisPower;
}
