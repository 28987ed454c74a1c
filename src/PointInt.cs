/// <summary>
/// A cell on a grid. A struct, so two points with the same x and y are equal and find the same
/// dictionary entry; (-1, -1) stands for no cell.
/// </summary>
public struct PointInt
{
	public int x;
	public int y;

	public PointInt(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
