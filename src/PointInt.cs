/// <summary>
/// A cell on a grid. Two points with the same x and y are equal, with == too, and find the same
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

	public static bool operator ==(PointInt a, PointInt b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(PointInt a, PointInt b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is PointInt && this == (PointInt)obj;
	}

	public override int GetHashCode()
	{
		return x * 397 ^ y;
	}
}
