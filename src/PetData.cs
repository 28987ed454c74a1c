/*
 * A pet item record. It splits the skills string on ';', maps the category to a pet type, and
 * replaces the passed description with a coloured block of power, cooldown and skill names.
 */
using System;
using System.Collections.Generic;

public class PetData : BaseItemData {
	public string power;
	public int cooldown;
	public List<string> skills;
	public int tier;
	public Constants.PetType Type;

	public PetData(
			string category, string sprite, string name, string desc,
			int cost, string unlock, string power, int cooldown,
			string skills, int tier)
		: base(category, sprite, name, desc, cost, unlock) {

		this.power = power;
		this.cooldown = cooldown;
		this.skills = HelperGlobals.Instance.ParseList(skills, ';');
		this.tier = tier;

		this.Type = Constants.GetPetTypeEnum(category);

		// Joins the skills with ", ". For example, the list Bite, Howl becomes "Bite, Howl", and
		// an empty list leaves the Skills field blank.
		string skillsNames = string.Empty;
		foreach(var skillStr in this.skills) {
			if(skillsNames == string.Empty) {
				skillsNames = skillStr;
			}
			else {
				skillsNames = (skillsNames + ", " + skillStr);
			}
		}

		this.desc = string.Format("[000000]Power:[-] [339900]{0}[-] [000000]Cooldown:[-] [339900]{1}[-]\n[000000]Skills:[-] [339900]{2}[-] ",
		                          power, cooldown, skillsNames);
	}
}
