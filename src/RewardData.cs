/// <summary>
/// A read-only reward record holding id, quantity, sprite, name, level and a category enum
/// converted from its string by Constants. All values are exposed through getters.
/// </summary>
public class RewardData {
	protected string id;
	protected Constants.RewardCategory category;
	protected int quantity;
	protected string sprite;
	protected string name;
	protected int level;

	public RewardData(string id, string category, int quantity, string sprite, string name, int level) {
		this.id = id;
		this.quantity = quantity;
		this.category = Constants.GetRewardCategoryEnum(category);
		this.sprite = sprite;
		this.name = name;
		this.level = level;
	}

	public string GetSprite() {
		// Only a null sprite falls back to the placeholder name, so an empty string is returned as
		// is.
		if(this.sprite != null) {
			return this.sprite;
		}
		return "qmark00";
	}

	public string GetId() {
		return this.id;
	}

	public string GetName() {
		return this.name;
	}

	public int GetAmount() {
		return this.quantity;
	}

	public Constants.RewardCategory GetCategory() {
		return this.category;
	}

	public int GetLevel() {
		return this.level;
	}
}
