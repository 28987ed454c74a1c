/*
 * Holds the position, state and tile type of one grid cell and sets its sprite colour; leaving the
 * cell on hover is passed on to the inventory's HoverExit.
 */
using UnityEngine;

public class Grid : MonoBehaviour {


	//Member Variables
	public int m_xLocation, m_yLocation, m_State, m_Occupied;
	public Constants.GridTileType m_GridType = Constants.GridTileType.eNormal;
	public int m_WarpCount = 0, m_MultiplierCount = 1, m_PercentCost = 100;
	public float m_Size;
	public int uiindex;	//For UI


	// Use this for initialization
	void Start () {
		
	}

	void Update () {

	}

	public void SetTransparent() {
		tk2dSlicedSprite sprite = GetComponent<tk2dSlicedSprite>();
		sprite.color = new Color(0, 0, 0, 0);
	}

	public void SetDarkness(float darkness) {
		// Normal tiles keep their colour; other types take their type colour with darkness as
		// alpha.
		if(m_GridType != Constants.GridTileType.eNormal) {
			Color tileColor = Constants.GetTileColor(m_GridType);
			GetComponent<tk2dSlicedSprite>().color = new Color(tileColor.r, tileColor.g, tileColor.b, darkness);
		}
	}

	// -------------- HANDLERS AND NOTIFIERS ----------
	public void NotifyHoverOverGrid()
	{
	}

	public void NotifyHoverExitGrid()
	{
		InventoryScript.Instance.HoverExit();
	}


}
