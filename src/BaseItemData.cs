/// <summary>
/// Shared item fields; the unlock string becomes an UnlockId at construction, and the private cost
/// is read through the virtual GetCost, which subclasses may override.
/// </summary>
public class BaseItemData {
	public string category;
	public string sprite;
	public string name;
	public string desc;
	private int cost;
	public Constants.UnlockId unlock;

	public BaseItemData(string category, string sprite, string name, string desc, int cost, string unlock) {
		this.category = category;
		this.sprite = sprite;
		this.name = name;
		this.desc = desc;
		this.cost = cost;
		this.unlock = DataGlobals.Instance.GetUnlockIdEnum( unlock );
	}

	public virtual int GetCost() {
		return cost;
	}
}
