/// <summary>
/// Holds a belt size and a 2D value grid, both empty by default.
/// </summary>
public class BagData
{
	public int m_BeltSize = 0;
	public int [,] m_BagValues = new int[0,0];
	
	public BagData ()
	{
	}
}
