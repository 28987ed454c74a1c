/*
 * Holds one mission's data and builds its display texts once, in the constructor. The request and
 * reward strings are parsed into id-to-count tables. Each entry becomes a coloured "count x name"
 * piece, using the equipment name when DataGlobals knows the id and the raw id otherwise. The
 * getters return these cached strings. The hero getters look up character data, keyed by category
 * for class and gender and by sprite for name. GetUpdatedDesc rebuilds the description for
 * Easy-mode affinity missions.
 */
using System;
using System.Collections.Generic;

public class MissionData : BaseItemData {
	public string RewardDesc;
	public int DaysLength;

	public Dictionary<string, int> RequestTable;
	public Dictionary<string, int> RewardTable;

	private string _fullMessageText;
	private string _fullRewardText;

	protected Constants.SellablesCategory _sellables_category;

	public MissionData(
			string category, string sprite, string name, string desc,
			string reward_desc, int cost, int length,
			string unlock, string requests, string rewards)
		: base(category, sprite, name, desc, cost, unlock) {
		this.RewardDesc = reward_desc;
		this.DaysLength = length;

		// Both tables come from the same helper with ';' and ':' as separators, so request and
		// reward strings share one format.
		this.RequestTable = HelperGlobals.Instance.ParseStringIntTable(requests, false, ';', ':');
		this.RewardTable = HelperGlobals.Instance.ParseStringIntTable(rewards, false, ';', ':');

		EquipmentData data;

		int i = 0;
		// Bracketed tags colour the text and [-] closes each one. Here the description comes
		// first, then a blank line and the minimum mission length.
		this._fullMessageText = string.Format("{0}\n\nMission Length: [F1D8CCFF]{1} or more days[-]", desc, DaysLength);
		this._fullMessageText += string.Format("\n\n[F1D8CCFF]Request");

		// Only the first entry appends the heading's plural "s" (when there is more than one) and
		// the closing colon and newline. Each later entry is preceded by ", ". For example, two
		// requests of 3 and 1 give "Requests:" then "3x A, 1x B". An empty table leaves just
		// "Request" with no colon.
		foreach(KeyValuePair<string, int> kvp in this.RequestTable) {
			if(i == 0) {
				if(this.RequestTable.Count > 1) {
					this._fullMessageText += "s";
				}
				this._fullMessageText += ":[-]\n";
			}
			else if(i > 0) {
				this._fullMessageText += ", ";
			}

			// When no equipment matches the key, the raw key is shown in place of a name.
			data = DataGlobals.Instance.GetEquipmentById(kvp.Key);
			if(data != null) {
				this._fullMessageText += string.Format("[B7FFC1FF]{0}[-]x [E68F8FFF]{1}[-]", kvp.Value, data.name);
			}
			else {
				this._fullMessageText += string.Format("[B7FFC1FF]{0}[-]x [E68F8FFF]{1}[-]", kvp.Value, kvp.Key);
			}

			i++;
		}

		i = 0;
		this._fullRewardText = string.Format("[F1D8CCFF]Reward");

		foreach(KeyValuePair<string, int> kvp in this.RewardTable) {
			if(i == 0) {
				if(this.RewardTable.Count > 1) {
					this._fullRewardText += "s";
				}
				this._fullRewardText += ":[-]\n";
			}
			else if(i > 0) {
				this._fullRewardText += ", ";
			}

			data = DataGlobals.Instance.GetEquipmentById(kvp.Key);
			// Same layout as the request list, with the name fallback written inline.
			this._fullRewardText += string.Format("[B7FFC1FF]{0}[-]x [E68F8FFF]{1}[-]", kvp.Value, data != null ? data.name : kvp.Key);

			i++;
		}
	}

	public Constants.SellablesCategory GetCategoryEnum() {
		return this._sellables_category;
	}

	public Constants.HeroClass GetHeroClass() {
		// Class and gender treat the category as a character id, while GetHeroName uses the
		// sprite.
		return DataGlobals.Instance.GetCharacterDataById(this.category).hero_class;
	}

	public Constants.Gender GetHeroGender() {
		return DataGlobals.Instance.GetCharacterDataById(this.category).gender;
	}

	public string GetHeroName() {
		return DataGlobals.Instance.GetCharacterDataById(this.sprite).name;
	}

	public string GetTitle() {
		return this.name;
	}

	public string GetMessage() {
		return this._fullMessageText;
	}

	public string GetRewards() {
		return this._fullRewardText;
	}

	/// <summary>
	/// In Easy mode, affinity missions state half the cost using integer division. For example,
	/// sprite "Sell", cost 7 and RewardDesc "Knight" on "Customer Affinity Mission" gives "Sell 3
	/// items to Knights". Every other mission keeps its stored desc.
	/// </summary>
	public string GetUpdatedDesc() {
		if(PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy &&
		   this.category == "affinity") {
			if(this.sprite.ToLower() == "sell" &&
			   this.name == "Customer Affinity Mission") {
				return string.Format("{0} {1} items to {2}s", this.sprite, (this.GetCost() / 2), this.RewardDesc);
			}
			else {
				return string.Format("{0} {1} {2}", this.sprite, (this.GetCost() / 2), this.RewardDesc);
			}
		}
		else {
			return this.desc;
		}
	}
}
