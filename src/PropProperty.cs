/// <summary>
/// One kind of background prop for a battle: which prop, how far apart the copies stand and how
/// many there are. BattleManager fills one per prop id of the dungeon and hands it to the
/// ScenePropManager.
/// </summary>
public class PropProperty
{
	public string propId;
	public int minSpacing;
	public int maxSpacing;
	public int count;

	public void SetPropProperty(string propId, int minSpacing, int maxSpacing, int count)
	{
		this.propId = propId;
		this.minSpacing = minSpacing;
		this.maxSpacing = maxSpacing;
		this.count = count;
	}
}
