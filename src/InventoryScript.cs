/*
 * Runs a grid inventory, or bag, for a Unity puzzle scene. It builds a 2D array of Grid cells from
 * a bag layout, places loot pieces onto those cells, and settles each placed piece as stored,
 * warped back, converted to gold or consumed. Each Grid keeps an m_Occupied counter that every
 * placement raises and every removal lowers. Drag and hover calls (DragThisObject, HoverEnter)
 * record a candidate placement in shared fields, and ItemDropped then commits it through
 * TryDroppingObject. Update and LateUpdate wait until the bag is built and then run whichever
 * dungeon effect is active: gravity, dirt, puddles, bullets or a dark and light cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A single scene-wide instance, exposed through the static Instance field. Other objects reach the
/// bag through it.
/// </summary>
public class InventoryScript : MonoBehaviour 
{
	/// <summary>
	/// Loot pieces that currently sit in the bag and hold grid cells.
	/// </summary>
	public List<LootObject> m_InventoryItems 		= new List<LootObject>();
	/// <summary>
	/// Item IDs collected outside the grid: stashed, warped, cleared or added at random.
	/// GetAllTheLoot hands each of them over with a count of one.
	/// </summary>
	public List<string> m_AllObjectsObtained 		= new List<string>();
	/// <summary>
	/// IDs of items whose consume power was applied, recorded by AddItemUsed.
	/// </summary>
	public List<string> m_AllObjectsUsed 			= new List<string>();
	
	public List<LootObject> m_WarpedItems 			= new List<LootObject>();
	public List<string> m_AllObjectsWarped 			= new List<string>();
	
	/// <summary>
	/// Indexed [x, y], with x from 0 to m_BagWidth-1 and y from 0 to m_BagHeight-1. It is null
	/// until ConstructBag runs.
	/// </summary>
	public Grid[,] m_Bag;
	public int m_TotalGoldEarned;
	
	/// <summary>
	/// Cell offsets that make up the selected piece's shape. SetSelectedObject assigns the piece's
	/// own list here rather than a copy, and HoverEnter adds these offsets to the hovered cell.
	/// </summary>
	public List<int[]> m_ItemSpace 					= new List<int[]>();
	/// <summary>
	/// In-bounds cells covered by the last HoverEnter call. ItemDropped commits these cells.
	/// </summary>
	public List<int[]> m_PotentialOccupy 			= new List<int[]>();
	
	public LootObject m_SelectedObject;
	public int m_BagWidth;	
	public int m_BagHeight;	
	
	public Grid m_Template;
	public Canvas m_Canvas;
	
	public Vector2 m_MousePos 						= new Vector2(0, 0);
	/// <summary>
	/// Overwritten by ConstructBag, which centres the bag horizontally.
	/// </summary>
	private float m_LeftMostStart 					= -150;
	private float m_BottomMostStart;
	public float m_CellSize 						= 32;
	public int m_MaxBagCount 						= 3;
	/// <summary>
	/// Cells built from layout code 10. ClearFilledLogic fires only when every one of them is
	/// occupied.
	/// </summary>
	public List<int[]> m_SendBackIfAllOccupiedTiles = new List<int[]>();
	
	public static InventoryScript Instance;
	
	/// <summary>
	/// Set by HoverEnter and read by ItemDropped as the isValid argument. Warp and gold tiles force
	/// it to true.
	/// </summary>
	public bool m_InValidLocation;
	
	/// <summary>
	/// Filled by GetAllTheLoot and returned by ReturnAllItems.
	/// </summary>
	private List<string> allDaItems = new List<string>();
	
	public Camera m_UICamera;
	
	private int m_prevGridPointx;
	private int m_prevGridPointy;
	
	private int m_CurrentGridPointx;
	private int m_CurrentGridPointy;
	
	public int m_SendBackToBag;
	
	public Constants.DungeonEffect m_DungeonEffect;
	
	public Bullet m_BulletTemplate;
	
	// Use this for initialization
	void Awake() 
	{
		// The static loot list is cleared here, in Awake, so objects left from a previous scene
		// are gone before any Start runs.
		Instance = this;

		LootObject.m_AllLootObjects.Clear();
	}
	
	void Start() 
	{
		Instance = this;
		
		// Bag construction waits for the GUI, so it runs in a coroutine instead of directly in
		// Start.
		StartCoroutine(_WaitForPuzzle());
	}
	
	/// <summary>
	/// Gates Update. It stays false until the bag is built and the dungeon effect is read.
	/// </summary>
	private bool m_DataLoaded 					= false;
	IEnumerator _WaitForPuzzle()
	{
		// Polls once per frame until GuiGlobals reports it is initialised.
		while(!GuiGlobals.Instance.IsGuiInit())
		{
			yield return null;	
		}
		
		ConstructBag();
	
		m_DungeonEffect = DataGlobals.Instance.GetCurrentDungeonData().DungeonType;
		
		m_DataLoaded = true;
	}
	
	/// <summary>
	/// Reads the current bag's layout from DataGlobals and creates one Grid per entry. The first
	/// array dimension is the width and the second is the height. Each layout code chooses the tile
	/// type, colour and sprite. Any code not handled below leaves the template's defaults.
	/// </summary>
	public void ConstructBag()
	{
		int[,] thisBag 		= DataGlobals.Instance.GetBagType(PlayerGlobals.Instance.GetCurrentBag());
		int bagWidth 		= thisBag.GetLength(0);
		int bagHeight 		= thisBag.GetLength(1);
		
		m_BagWidth 			= bagWidth;
		m_BagHeight	 		= bagHeight;
		
		// Centres the bag on x = 0. For example, a width of 8 with a cell size of 32 gives -128.
		m_LeftMostStart		= -(m_BagWidth * m_CellSize) * 0.5f;
		// For example, a height of 6 with a cell size of 32 gives 1018 - 96 = 922.
		m_BottomMostStart 	= 1018 - (m_BagHeight * (m_CellSize *0.5f));
		
		m_Bag 				= new Grid[bagWidth, bagHeight]; 
		
		for(int i = 0; i < bagWidth; i++)
		{
			for(int j = 0; j < bagHeight; j++)
			{
				Grid thisGrid = GameObject.Instantiate(m_Template, transform.position, Quaternion.identity) as Grid;
				thisGrid.m_xLocation = i;
				thisGrid.m_yLocation = j;
				
				thisGrid.transform.position = new Vector3(m_LeftMostStart + (i * m_CellSize), m_BottomMostStart + (j * m_CellSize), 1.0f);
				
				// Code 0 marks a hole in the bag's shape. Starting its counter at 1 makes every
				// placement check treat the cell as taken.
				if(thisBag[i,j] == 0)
				{
					thisGrid.m_Occupied 	= 1;	thisGrid.SetTransparent();
					thisGrid.m_GridType 	= Constants.GridTileType.eEmpty;
				}
				else if(thisBag[i,j] == 9)
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eCountMultiplierx5);
					thisGrid.m_GridType 								= Constants.GridTileType.eCountMultiplierx5;
					thisGrid.m_MultiplierCount 							= 5;
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().SetSprite("box_bg05-4");
				}
				else if(thisBag[i,j] == 8)
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eCountMultiplierx4);
					thisGrid.m_GridType 								= Constants.GridTileType.eCountMultiplierx4;
					thisGrid.m_MultiplierCount 							= 4;
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().SetSprite("box_bg05-4");
				}
				else if(thisBag[i,j] == 5)
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eCountMultiplierx3);
					thisGrid.m_GridType 								= Constants.GridTileType.eCountMultiplierx3;
					thisGrid.m_MultiplierCount 							= 3;
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().SetSprite("box_bg05-4");
				}
				else if(thisBag[i,j] == 3)
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eCountMultiplier);
					thisGrid.m_GridType 								= Constants.GridTileType.eCountMultiplier;
					// This tile type multiplies by 2. The x3, x4 and x5 tiles above use their own
					// counts.
					thisGrid.m_MultiplierCount 							= 2;
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().SetSprite("box_bg05-4");
				}
				else if(thisBag[i,j] == 2) 
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eWarpBack);
					thisGrid.m_GridType 								= Constants.GridTileType.eWarpBack;
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().SetSprite("box_bg05-4");
				}
				else if(thisBag[i,j] == 4)
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eConvertToGold50);
					thisGrid.m_GridType 								= Constants.GridTileType.eConvertToGold50;
					thisGrid.m_PercentCost 								= 50;	
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().SetSprite("box_bg05-4");
				}
				else if(thisBag[i,j] == 6)
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eConvertToGold75);
					thisGrid.m_GridType 								= Constants.GridTileType.eConvertToGold75;
					thisGrid.m_PercentCost 								= 75;	
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().SetSprite("box_bg05-4");
				}
				else if(thisBag[i,j] == 7)
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eConvertToGold100);
					thisGrid.m_GridType 								= Constants.GridTileType.eConvertToGold100;
					thisGrid.m_PercentCost 								= 100;	
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().SetSprite("box_bg05-4");
				}
				else if(thisBag[i,j] == 10)
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eClearAllIfOccupied);
					thisGrid.m_GridType 								= Constants.GridTileType.eClearAllIfOccupied;
					// These cells are remembered so that ClearFilledLogic can check them without
					// scanning the whole grid.
					m_SendBackIfAllOccupiedTiles.Add(new int[] {i, j});
				}
				else if(thisBag[i, j] == 1)
				{
					thisGrid.gameObject.GetComponent<tk2dSlicedSprite>().color 	= Constants.GetTileColor(Constants.GridTileType.eNormal);
					thisGrid.m_GridType 								= Constants.GridTileType.eNormal;
				}
				
				m_Bag[i, j] 		= thisGrid;
			}
		}
	}
	
	/// <summary>
	/// Returns the fraction of cells whose counter is above zero, from 0 to 1. Hole cells count as
	/// full because they start at 1. For example, 12 active cells out of 48 give 0.25.
	/// </summary>
	float _PercentBagFull()
	{
		if(m_Bag == null)
			return 0;
		
		int maxTiles = m_BagHeight * m_BagWidth;
		if(maxTiles == 0)
			return 0;
		
		int totalTilesActive = 0;
		for(int i = 0; i < m_BagWidth; i++)
		{
			for(int j = 0; j < m_BagHeight; j++)
			{
				if(m_Bag[i,j].m_Occupied > 0)
					totalTilesActive++;
			}
		}
		
		return (float)totalTilesActive / maxTiles;
	}
	
	/// <summary>
	/// Samples 20 random cells instead of scanning the grid. It returns false at the first empty
	/// cell it finds, and true only when every sampled cell was occupied.
	/// </summary>
	bool _IsBagFull()
	{
		if(m_Bag == null)
			return false;
		
		for(int checkMax = 0; checkMax < 20; checkMax++)
		{
			int tempWidthLoc = UnityEngine.Random.Range(0, m_BagWidth);
			int tempHeightLoc = UnityEngine.Random.Range(0, m_BagHeight);
			
			if(m_Bag[tempWidthLoc, tempHeightLoc].m_Occupied == 0)
			{
				return false;
			}
		}
		
		return true;
	}
	
	public bool m_DropItems						= false;
	
	/// <summary>
	/// Under downward gravity, tries to move every piece except the one being dragged one cell
	/// down. It runs every frame from Update, so a piece falls one cell per frame until blocked.
	/// </summary>
	public void DropThemItems()
	{
		if(m_DungeonEffect != Constants.DungeonEffect.Gravity_Down)
			return;
		
		for(int i = 0; i < m_InventoryItems.Count; i++)
		{
			bool shouldDestroy = false;
			if(m_SelectedObject != m_InventoryItems[i])
			{
				TryToAddToGrid_PieceMovement(m_InventoryItems[i], ref shouldDestroy, 0, -1);
			}
		}
	}
	
	/// <summary>
	/// The upward-gravity version. Every piece except the selected one is moved one cell up per
	/// frame.
	/// </summary>
	public void DropThemItemsBaliktad()
	{
		if(m_DungeonEffect != Constants.DungeonEffect.Gravity_Up)
			return;
		
		for(int i = 0; i < m_InventoryItems.Count; i++)
		{
			bool shouldDestroy = false;
			if(m_SelectedObject != m_InventoryItems[i])
			{
				TryToAddToGrid_PieceMovement(m_InventoryItems[i], ref shouldDestroy, 0, 1);
			}
		}
	}
	
	/// <summary>
	/// The rightward-gravity version, with an x offset of +1.
	/// </summary>
	public void DropThemItemsPush()
	{
		if(m_DungeonEffect != Constants.DungeonEffect.Gravity_Right)
			return;
		
		for(int i = 0; i < m_InventoryItems.Count; i++)
		{
			bool shouldDestroy = false;
			if(m_SelectedObject != m_InventoryItems[i])
			{
				TryToAddToGrid_PieceMovement(m_InventoryItems[i], ref shouldDestroy, 1, 0);
			}
		}
	}
	
	/// <summary>
	/// The leftward-gravity version, with an x offset of -1.
	/// </summary>
	public void DropThemItemsPull()
	{
		if(m_DungeonEffect != Constants.DungeonEffect.Gravity_Left)
			return;
		
		for(int i = 0; i < m_InventoryItems.Count; i++)
		{
			bool shouldDestroy = false;
			if(m_SelectedObject != m_InventoryItems[i])
			{
				TryToAddToGrid_PieceMovement(m_InventoryItems[i], ref shouldDestroy, -1, 0);
			}
		}
	}
	
	public float m_BulletSpawnTimer 			= 0;
	public float m_BulletSpawnTime 				= 10.0f;
	
	public int m_BulletCount 					= 1;
	
	/// <summary>
	/// In a bullet dungeon, spawns one bullet every m_BulletSpawnTime seconds. A roll from 0 to 99
	/// picks the side: under 25 enters from the left moving +x, under 50 from the right moving -x,
	/// and under 75 from below moving up. The remaining 25 enters from the top moving down.
	/// </summary>
	public void BulletLogic()
	{
		if(m_DungeonEffect != Constants.DungeonEffect.Bullets)
			return;
		
		m_BulletSpawnTimer += Time.deltaTime;
		
		if(m_BulletSpawnTimer < m_BulletSpawnTime)
			return;
		
		// The timer is reset to zero rather than reduced by the interval, so any time left over
		// from that frame is dropped.
		m_BulletSpawnTimer = 0.0f;
		
		int randomLoc = UnityEngine.Random.Range(0, 100);
		
		// The integer Random.Range excludes its maximum, so x falls in -275 to 274.
		Vector3 newbulletPos =  new Vector3(UnityEngine.Random.Range(-275, 275), 1395, 0.0f);
		Vector3 newVel = new Vector3(0, -1, 0);
		if(randomLoc < 25)
		{
			newbulletPos = new Vector3(-450, UnityEngine.Random.Range(800, 1195), 0.0f);
			newVel = new Vector3(1f, 0, 0);
		}
		else if(randomLoc < 50)
		{
			newbulletPos = new Vector3(450, UnityEngine.Random.Range(800, 1195), 0.0f);
			newVel = new Vector3(-1f, 0, 0);
		}
		else if(randomLoc < 75)
		{
			newbulletPos = new Vector3(UnityEngine.Random.Range(-275, 275), 500, 0.0f);
			newVel = new Vector3(0, 1f, 0);
		}
		
		Bullet newBullet = GameObject.Instantiate(m_BulletTemplate, newbulletPos, Quaternion.identity) as Bullet;
		newBullet.m_Velocity = newVel;
		newBullet.m_LifeTime = 100;
	}
	
	public float m_DarknessColor 				= 1.0f;
	public float m_DarknessLength 				= 4f;
	public float m_LightLength 					= 2f;
	
	/// <summary>
	/// Moves m_DarknessColor toward 0 while darkening and toward 1 otherwise, at 0.75 per second,
	/// clamped to 0 to 1. A full fade takes about 1.33 s. The value is then pushed to every item
	/// and every bag cell.
	/// </summary>
	public void DarkLightLogic()
	{
		if(m_Darken)
		{
			m_DarknessColor -= (Time.deltaTime * 0.75f);
			
			if(m_DarknessColor < 0)
				m_DarknessColor = 0;
		}
		else
		{
			m_DarknessColor += (Time.deltaTime * 0.75f);
			
			if(m_DarknessColor > 1.0f)
				m_DarknessColor = 1.0f;
		}
		
		for(int i = 0; i < m_InventoryItems.Count; i++)
		{
			m_InventoryItems[i].SetDarkness(m_DarknessColor);
		}

		for(int i = 0; i < m_BagWidth; i++)
		{
			for (int j = 0; j < m_BagHeight; j++)
			{
				m_Bag[i,j].SetDarkness(m_DarknessColor);
			}
		}
	}
	
	public bool m_Darken = false;
	private float temp_darknessTimer = 0;
	/// <summary>
	/// In a dark and light dungeon, runs a cycle of m_DarknessLength + m_LightLength seconds: 6 s
	/// with the defaults. The first 4 s darken and the last 2 s lighten. DarkLightLogic then
	/// applies the current value each frame.
	/// </summary>
	public void EvalauteDarkness()
	{
		if(m_DungeonEffect == Constants.DungeonEffect.Dark_And_Light)
		{
			temp_darknessTimer += Time.deltaTime;
			
			if(temp_darknessTimer > (m_DarknessLength + m_LightLength))
				temp_darknessTimer = 0;
			
			if(temp_darknessTimer < m_DarknessLength)
			{
				m_Darken = true;
			}
			else
			{
				m_Darken = false;
			}

			DarkLightLogic();
		}
	}
	
	private float temp_dirtTimer = 0;
	public float m_DirtAddTimer 			= 2;
	public int m_DirtAddCount 				= 1;
	
	/// <summary>
	/// In a dirt dungeon, adds one dirt piece on a random free normal cell. The interval grows as
	/// the bag fills: with the default of 2 and a bag 25% full, it is 2 × (1.35 + 0.25) = 3.2 s.
	/// </summary>
	public void AddDirt()
	{
		if(m_DungeonEffect != Constants.DungeonEffect.Dirt)
			return;
		
		temp_dirtTimer += Time.deltaTime;
		
		float thisTimer = m_DirtAddTimer * (1.35f + _PercentBagFull());
		
		if(temp_dirtTimer < thisTimer)
			return;
		
		temp_dirtTimer = 0;
			
		int xloc = -1;
		int yloc = -1;
		
		// xloc and yloc stay at -1 when no free normal cell turns up in 20 random tries. In that
		// case nothing is spawned this round.
		FindEmptySpace(ref xloc, ref yloc);
		
		if(xloc > -1 && yloc > -1)
		{
			LootObject newDirt = GameObject.Instantiate(PuzzlePieceManager.Instance.m_Template, new Vector3(0,0,0), Quaternion.identity) as LootObject;
			
			newDirt.SetAsDirt();
			
			float thisXloc = m_LeftMostStart + (xloc * m_CellSize) - (m_CellSize * 0.5f);
			float thisYloc = m_BottomMostStart + (yloc * m_CellSize) - (m_CellSize * 0.5f);
			
			bool temp = false;
			// This sets the position to the raw cell indices. TryToAddToGrid_Location then passes
			// the piece to TryDroppingObject, which moves it to the cell's world position.
			newDirt.transform.localPosition = new Vector3(xloc, yloc, 0.0f);
			TryToAddToGrid_Location(newDirt, ref temp, xloc, yloc);
		}
	}
	
	private float temp_PuddleTimer = 0;
	public float m_PuddleAddTimer 	= 0.5f;
	public int m_PuddleAddCount 	= 1;
	
	/// <summary>
	/// Adds one puddle piece in the same way as AddDirt, but at a fixed 0.5 s interval that does
	/// not depend on how full the bag is.
	/// </summary>
	public void AddPuddle()
	{
		if(m_DungeonEffect != Constants.DungeonEffect.Puddles)
			return;
		
		temp_PuddleTimer += Time.deltaTime;
		
		if(temp_PuddleTimer < m_PuddleAddTimer)
			return;
		
		temp_PuddleTimer = 0;
			
		int xloc = -1;
		int yloc = -1;
		
		FindEmptySpace(ref xloc, ref yloc);
		
		if(xloc > -1 && yloc > -1)
		{
			LootObject newDirt = GameObject.Instantiate(PuzzlePieceManager.Instance.m_Template, new Vector3(0,0,0), Quaternion.identity) as LootObject;
			
			newDirt.SetAsPuddle();
			
			float thisXloc = m_LeftMostStart + (xloc * m_CellSize) - (m_CellSize * 0.5f);
			float thisYloc = m_BottomMostStart + (yloc * m_CellSize) - (m_CellSize * 0.5f);
			
			bool temp = false;
			newDirt.transform.localPosition = new Vector3(xloc, yloc, 0.0f);
			TryToAddToGrid_Location(newDirt, ref temp, xloc, yloc);
		}
	}
	
	/// <summary>
	/// Tries 20 random cells and reports the first one that is both normal and unoccupied. If none
	/// is found, x and y keep whatever the caller passed in.
	/// </summary>
	public void FindEmptySpace(ref int x, ref int y)
	{
		if(m_Bag == null)
			return;
		
		for(int checkMax = 0; checkMax < 20; checkMax++)
		{
			int tempWidthLoc = UnityEngine.Random.Range(0, m_BagWidth);
			int tempHeightLoc = UnityEngine.Random.Range(0, m_BagHeight);
			
			if(m_Bag[tempWidthLoc, tempHeightLoc].m_GridType == Constants.GridTileType.eNormal && m_Bag[tempWidthLoc, tempHeightLoc].m_Occupied == 0)
			{
				x = tempWidthLoc;
				y = tempHeightLoc;
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(!m_DataLoaded)
			return;
		
		// Nothing below runs until the player has seen the tutorial for this dungeon effect.
		if(!PlayerGlobals.Instance.HasSeenTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect()))
			return;
		
		// Builds the hint for the dragged item. The order of checks sets priority: a warp tile
		// beats a multiplier, a multiplier beats a gold tile, and any of these replaces the
		// consume-power description or the piece description.
		if(m_SelectedObject != null)
		{
			string ConsumeTxt = "Cannot be used in battle.";
			if(m_SelectedObject.m_ThisPiece != null) ConsumeTxt = m_SelectedObject.m_ThisPiece.desc + ". " + ConsumeTxt;
			
			ConsumePower thisConsumePower = null;
			if(m_SelectedObject.m_ThisPiece != null) thisConsumePower = DataGlobals.Instance.GetConsumePowerById(m_SelectedObject.m_ThisPiece.consume_type);
			if(thisConsumePower != null)
			{
				ConsumeTxt = thisConsumePower.desc;
			}
			
			if(m_SelectedObject.m_WarpPiece)
			{
				ConsumeTxt = "Magical Spot! Item will go back to shop automatically!";	
			}
			else if(m_SelectedObject.m_Multiplier > 1)
			{
				ConsumeTxt = "Multiplier Spot! This item will be multiplied by " + m_SelectedObject.m_Multiplier + "!";	
			}
			else if(m_SelectedObject.m_GoldPiece)
			{
				ConsumeTxt = "Gold Spot! This item will immediately convert to " + m_SelectedObject.m_GoldPercent + "% of its selling price!";	
			}
			RemoveItemTile.Instance.UpdateText(ConsumeTxt);
		}
		else
			RemoveItemTile.Instance.UpdateText(string.Empty);
			
		
		if(Input.GetKeyDown(KeyCode.Space))
		{
			RotateThis();
		}
		
		// Each of these returns at once unless the dungeon effect matches, so in practice only one
		// of them acts.
		DropThemItems();
		DropThemItemsBaliktad();
		DropThemItemsPull();
		DropThemItemsPush();
		AddDirt();
		AddPuddle();
		
		BulletLogic();
	}
	
	/// <summary>
	/// Darkness runs in LateUpdate, so it applies after the other objects' Update calls in the same
	/// frame.
	/// </summary>
	public void LateUpdate()
	{
		EvalauteDarkness();
	}
	
	/// <summary>
	/// Raycasts from the UI camera through the mouse and rotates the ItemGrid it hits.
	/// </summary>
	public void RotateThis()
	{
		Ray ray = m_UICamera.ScreenPointToRay(Input.mousePosition);
		
		RaycastHit raycastHit;
		
		// Physics.Raycast takes the layer mask as its fourth argument, so this value filters
		// layers. The distance limit is the 100.0f.
		int maxDistance = 32;
		
		if (Physics.Raycast(ray, out raycastHit, 100.0f, maxDistance))
		{
			ItemGrid foundObject = raycastHit.transform.gameObject.GetComponent<ItemGrid>();
			
			if(foundObject != null)
			{
				foundObject.RotateThis(false);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds allDaItems and moves the run's loot into player storage. Each grid item that is not
	/// flagged m_DoNotAddToInventory is stored with its multiplier count, and its ID is listed that
	/// many times. For example, an item on a x3 tile is stored with a count of 3 and appears 3
	/// times. Each ID in m_AllObjectsObtained is stored with a count of 1. IDs are listed only when
	/// storage accepts them.
	/// </summary>
	public void GetAllTheLoot()
	{
		bool shouldReward = false;
		
		allDaItems.Clear();
		
		for (int i = m_InventoryItems.Count - 1; i >= 0; i--)
        {
			int thisMultiplier = GetAllMultiplierCount(m_InventoryItems[i]);
			
			if(m_InventoryItems[i].m_DoNotAddToInventory == false)
			{
				if(PlayerGlobals.Instance.AddItemToStorage(m_InventoryItems[i].m_ItemID, thisMultiplier) == true)
				{
					PlayerGlobals.Instance.ObtainLoot();
					
					for(int j = 0; j < thisMultiplier; j++)
					{
						if(m_InventoryItems[i] == null)
						{
							HelperGlobals.Instance.SendMessage("Null item Line 616 InventoryScript", Constants.DebugType.Message);
							continue;
						}
						
						allDaItems.Add(m_InventoryItems[i].m_ItemID);
					}				
				}
			}
        }
		
       for (int i = m_AllObjectsObtained.Count - 1; i >= 0; i--)
        {
			if(PlayerGlobals.Instance.AddItemToStorage(m_AllObjectsObtained[i], 1) == true)
			{
				PlayerGlobals.Instance.ObtainLoot();
				if( m_AllObjectsObtained[i] == null || m_AllObjectsObtained[i] == string.Empty)
				{
					HelperGlobals.Instance.SendMessage("Null item Line 625 InventoryScript", Constants.DebugType.Message);
					continue;
				}
				allDaItems.Add( m_AllObjectsObtained[i]);
			}
        }
	}
	
	public List<string> ReturnAllItems()
	{
		return allDaItems;
	}
	
	/// <summary>
	/// Returns the IDs that GetAllTheLoot would hand over, without touching storage or applying
	/// multipliers. Each grid item appears once, and each obtained ID appears once.
	/// </summary>
	public List<string> ReturnAllWarpedItemsTemp()
	{
		List<string> retList = new List<string>();
		for (int i = m_InventoryItems.Count - 1; i >= 0; i--)
        {
			if(m_InventoryItems[i].m_DoNotAddToInventory)
				continue;
			
			retList.Add( m_InventoryItems[i].m_ItemID);
        }
        
		for (int i = m_AllObjectsObtained.Count - 1; i >= 0; i--)
        {
			retList.Add( m_AllObjectsObtained[i]);
        }
		
		return retList;
	}
	
	public List<string> ReturnAllUsedItems()
	{
		return m_AllObjectsUsed;
	}
	
	public int TallyGoldEarned()
	{
		return m_TotalGoldEarned; //giving gold now
	}
	
	/// <summary>
	/// Sends every grid item whose piece category matches to the stash. Walking backwards keeps the
	/// unvisited indices valid if the list shrinks during AddToStash.
	/// </summary>
	public void AddAllTypeToStash(string categoryType)
	{
		for (int i = m_InventoryItems.Count - 1; i >= 0; i--)
        {
			LootObject IO = m_InventoryItems[i];
			
			if(IO.m_ThisPiece.category != categoryType)
				continue;
			
			AddToStash(IO);
        }
	}
	
	/// <summary>
	/// Fires only when every cell recorded from layout code 10 is occupied. If there are none, or
	/// any one of them is empty, it returns without doing anything. Otherwise it plays the effects
	/// and stashes all armor, weapon and other items.
	/// </summary>
	public void ClearFilledLogic()
	{
		if(m_SendBackIfAllOccupiedTiles.Count <= 0)
			return;
		
		foreach(int[] location in m_SendBackIfAllOccupiedTiles)
		{
			if(m_Bag[location[0], location[1]].m_Occupied == 0)
				return;
		}
		
		if(GuiGlobals.Instance.GetPuzzleUI() != null)
		{
			GuiGlobals.Instance.PlayParticleEffectOnce(Constants.ParticleEffect.CelebrateEffect, new Vector3(Screen.width/2f, Screen.height/2f - 100, 0));	
		}

		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.LOVELY,0  );
		
		AddAllTypeToStash("armor");
		AddAllTypeToStash("weapon");
		AddAllTypeToStash("other");
		
		HelperGlobals.Instance.SetSteamAchievement("FILL_UP_BAG");
	}
	
	/// <summary>
	/// Plays an explosion that is destroyed after 2 s, records the item's ID as obtained, and
	/// destroys the piece.
	/// </summary>
	public void AddToStash(LootObject thisObject)
	{
		Vector3 explosionPosition = thisObject.transform.position;
		ParticleSystem exp = BattleObjectManager.Instance.m_Particles["Explosion"];
			
		if(exp != null)
		{
			ParticleSystem inst = GameObject.Instantiate(exp, explosionPosition, Quaternion.identity) as ParticleSystem;
			Destroy(inst.gameObject, 2);
		}
		
        m_AllObjectsObtained.Add(thisObject.m_ItemID);
		DoneWithThisLoot(thisObject);
	}
	
	public void AddRandomItem()
	{
		DungeonData daDungeon = DataGlobals.Instance.GetCurrentDungeonData();
		string newItemId = daDungeon.GetRandomEquipmentId();
		
		m_AllObjectsObtained.Add(newItemId);
	}
	
	/// <summary>
	/// Adds gold equal to a random dungeon item's cost times the multiplier. For example, a cost of
	/// 40 with a multiplier of 0.5 adds 20.
	/// </summary>
	public void AddRandomGold(float multiplier)
	{
		DungeonData daDungeon = DataGlobals.Instance.GetCurrentDungeonData();
		string newItemId = daDungeon.GetRandomEquipmentId();
		
		EquipmentData ed = DataGlobals.Instance.GetEquipmentById(newItemId);
		int cashEarned = (Mathf.RoundToInt(ed.GetCost() * multiplier));
		
		m_TotalGoldEarned += cashEarned;
	}
	
	public void AddRandomIngredient()
	{
		string giftId = PlayerGlobals.Instance.GetRandomGiftForClickable();
		
		m_AllObjectsObtained.Add(giftId);
	}
	
	/// <summary>
	/// Applies a consumable. It is refused with an error sound once the battle is lost. The piece
	/// is destroyed only when AddBuff accepts it; otherwise the warp sound plays.
	/// </summary>
	public void ConsumeObject(LootObject thisObject)
	{
		if(BattleManager.Instance.DidYouLose())
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.ERROR,0);
			return;
		}
		
		Vector3 explosionPosition = thisObject.transform.position;
		ParticleSystem exp = BattleObjectManager.Instance.m_Particles["Explosion"];
			
		if(exp != null)
		{
			ParticleSystem inst = GameObject.Instantiate(exp, explosionPosition, Quaternion.identity) as ParticleSystem;
			Destroy(inst.gameObject, 2);
		}
		
		if(AddBuff(thisObject))
        	DoneWithThisLoot(thisObject);
		else
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.WARP,1);
	}
	
	public void AddItemUsed(string id)
	{
		m_AllObjectsUsed.Add(id);
	}
	
	/// <summary>
	/// Applies the piece's consume power to the hero. Health is changed by the negated health
	/// augment value. A power with no health part that the hero already has is rejected, so those
	/// buffs do not stack. A piece with no consume power returns true without recording anything.
	/// </summary>
	public bool AddBuff(LootObject thisObject)
	{
		ConsumePower consume = DataGlobals.Instance.GetConsumePowerById(thisObject.m_ThisPiece.consume_type);
		if(consume != null)
		{
			int healthAdded = consume.ReturnAugmentValue(Constants.ConsumeType.Health);
			HeroScript.Instance.ChangeHealth( -healthAdded);
			if(healthAdded == 0 && HeroScript.Instance.m_Augments.Contains(consume))
			{
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.ERROR,0  );
				return false;
			}
			
			AddItemUsed(thisObject.m_ItemID);
			HeroScript.Instance.m_Augments.Add(consume);
		}

		return true;
	}
	
	/// <summary>
	/// Does the same as the LootObject overload, but looks the power up through an equipment ID.
	/// </summary>
	public bool AddBuff(string equipId)
	{
		EquipmentData thisEquip = DataGlobals.Instance.GetEquipmentById(equipId);
		
		ConsumePower consume = DataGlobals.Instance.GetConsumePowerById(thisEquip.consume_type);
		if(consume != null)
		{
			int healthAdded = consume.ReturnAugmentValue(Constants.ConsumeType.Health);
			HeroScript.Instance.ChangeHealth( -healthAdded);
			if(healthAdded == 0 && HeroScript.Instance.m_Augments.Contains(consume))
			{
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.ERROR,0  );
				return false;
			}
			
			AddItemUsed(equipId);
			HeroScript.Instance.m_Augments.Add(consume);
		}

		return true;
	}
	
	/// <summary>
	/// Clears the grid one item at a time, 0.1 s apart, and scores it. Each item adds the square of
	/// its cell count to a base of 1. The sum is then multiplied by the integer part of total cells
	/// divided by 10. For example, pieces of 4 and 6 cells give (1 + 16 + 36) × 1 = 53, while fewer
	/// than 10 cells in total give 0.
	/// </summary>
	IEnumerator ScoreSequence()
	{
		int Score = 1;
		float nonOccupied = 0;
		
		int totalcount = m_InventoryItems.Count;
		
		for (int i = m_InventoryItems.Count - 1; i >= 0; i--)
        {
            Score += (m_InventoryItems[i].m_GridOccupy.Count * (m_InventoryItems[i].m_GridOccupy.Count));
			nonOccupied += m_InventoryItems[i].m_GridOccupy.Count;
			RemoveFromGrid(m_InventoryItems[i].m_GridOccupy);
			
			Vector3 explosionPosition = m_InventoryItems[i].transform.position;
			ParticleSystem exp = BattleObjectManager.Instance.m_Particles["Explosion"];
			
			if(exp != null)
			{
				ParticleSystem inst = GameObject.Instantiate(exp, explosionPosition, Quaternion.identity) as ParticleSystem;
				Destroy(inst.gameObject, 2);
			}
			
			m_AllObjectsObtained.Add(m_InventoryItems[i].m_ItemID);
            m_InventoryItems[i].DestroyMe();
			
			yield return new WaitForSeconds(0.1f);
        }
		
		Score *= (int)(nonOccupied/10);
		
		HeroScript.Instance.m_Score += Score;
	}
	
	public void DoneWithThisLoot(LootObject thisobj)
    {
		thisobj.DestroyMe();
    }
	
	public void AddToInventory(LootObject thisobject)
	{
		if(!m_InventoryItems.Contains(thisobject))
			m_InventoryItems.Add(thisobject);
	}
	
	public void RemoveFromInventory(LootObject thisobject)
	{
		if(m_InventoryItems.Contains(thisobject))
			m_InventoryItems.Remove(thisobject);
	}
	
	/// <summary>
	/// Commits the placement computed by the last HoverEnter, using the stored cell, validity and
	/// candidate cells. The selection is cleared whatever the outcome.
	/// </summary>
	public void  ItemDropped(LootObject thisobject)
	{
		if(TryDroppingObject(thisobject, m_InValidLocation, m_CurrentGridPointx, m_CurrentGridPointy, m_PotentialOccupy))
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SHINY,0  );
			
			if(thisobject != null)
			{
				ParticleSystem explosion = BattleObjectManager.Instance.m_Particles["ItemPlace"];
				if(explosion != null)
				{
					ParticleSystem inst = GameObject.Instantiate(explosion, thisobject.transform.position, Quaternion.identity) as ParticleSystem;
					Destroy(inst.gameObject, 2);
				}
			}
		}
		
		if(_IsBagFull())
		{
			
		}

		m_SelectedObject = null;
	}
	
	/// <summary>
	/// Resets the special tiles a piece landed on. A warp tile loses one use and becomes normal
	/// once m_WarpCount reaches 0. A gold tile becomes normal at once.
	/// </summary>
	public void DecrementType(LootObject thisobject, Constants.GridTileType gridType)
	{
		for(int i = 0; i < thisobject.m_WarpPieceLocation.Count; i++)
		{
			int[] location = thisobject.m_WarpPieceLocation[i];
			Grid grid = m_Bag[location[0], location[1]];
			if(grid.m_GridType == Constants.GridTileType.eWarpBack)
			{
				grid.m_WarpCount--;
				if(grid.m_WarpCount <= 0)
				{
					grid.m_GridType = Constants.GridTileType.eNormal;
					grid.gameObject.GetComponent<tk2dSlicedSprite>().color = Constants.GetTileColor(Constants.GridTileType.eNormal);
				}
			}
			else if(grid.m_GridType == Constants.GridTileType.eConvertToGold50 || grid.m_GridType == Constants.GridTileType.eConvertToGold75 || grid.m_GridType == Constants.GridTileType.eConvertToGold100 )
			{
				grid.m_GridType = Constants.GridTileType.eNormal;
				grid.gameObject.GetComponent<tk2dSlicedSprite>().color = Constants.GetTileColor(Constants.GridTileType.eNormal);
			}
		}
	}
	
	/// <summary>
	/// Turns a piece into gold at its m_GoldPercent of cost, rounded with Mathf.RoundToInt, which
	/// rounds halves to even. For example, a cost of 45 at 50% gives 22.5, which becomes 22. At
	/// most one gold tile is reset here, then the piece is destroyed.
	/// </summary>
	public void ConvertToGold(LootObject thisobject)
	{
		Vector3 explosionPosition = thisobject.transform.position;
		ParticleSystem exp = BattleObjectManager.Instance.m_Particles["Explosion"];
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.KACHING, 0);
		
		if(exp != null)
		{
			ParticleSystem inst = GameObject.Instantiate(exp, explosionPosition, Quaternion.identity) as ParticleSystem;
			Destroy(inst.gameObject, 2);
		}
		
		for(int i = 0; i < thisobject.m_WarpPieceLocation.Count; i++)
		{
			int[] location = thisobject.m_WarpPieceLocation[i];
			Grid grid = m_Bag[location[0], location[1]];
			if(grid.m_GridType == Constants.GridTileType.eConvertToGold50 || grid.m_GridType == Constants.GridTileType.eConvertToGold75 || grid.m_GridType == Constants.GridTileType.eConvertToGold100 )
			{
				grid.m_GridType = Constants.GridTileType.eNormal;
				grid.gameObject.GetComponent<tk2dSlicedSprite>().color = Constants.GetTileColor(Constants.GridTileType.eNormal);
				break;
			}
		}
		
		float goldperc = (thisobject.m_GoldPercent/100.0f);
		int cashEarned = Mathf.RoundToInt(thisobject.m_ThisPiece.GetCost() * goldperc);
		m_TotalGoldEarned += cashEarned;
		
		DoneWithThisLoot(thisobject);
	}
	
	/// <summary>
	/// Settles a dropped piece. Warp, gold and consumable pieces are accepted even when the
	/// position is invalid; they leave the grid and are stashed, sold or consumed, in that order of
	/// priority. A normal valid drop moves the piece to its cell and swaps its old cells for
	/// thisPotentialOccupy. An invalid drop releases its cells and takes it out of the inventory,
	/// and the method returns false.
	/// </summary>
	public bool TryDroppingObject(LootObject thisobject, bool isValid, int xloc, int yloc, List<int[]> thisPotentialOccupy)
	{
		bool isConsumable = thisobject.IsConsumeSection();
		// The multiplier is reset first, so it is only set again on a normal placement.
		thisobject.m_Multiplier = 1;
		
		if(isValid || isConsumable || thisobject.m_WarpPiece || thisobject.m_GoldPiece)
		{
			if(thisobject.m_WarpPiece)
			{
				thisobject.m_GridOccupy.Clear();
				DecrementType(thisobject, Constants.GridTileType.eWarpBack);
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.LAZER,0  );
				AddToStash(thisobject);
				thisobject.m_WarpPiece = false;
			}
			else if(thisobject.m_GoldPiece)
			{
				thisobject.m_GridOccupy.Clear();
				// Every case runs the same reset, because DecrementType resets all three gold tile
				// types regardless of this argument.
				switch(thisobject.m_GoldPercent)
				{
				case 50:
				default:
					DecrementType(thisobject, Constants.GridTileType.eConvertToGold50);
					break;
				case 75:
					DecrementType(thisobject, Constants.GridTileType.eConvertToGold75);
					break;
				case 100:
					DecrementType(thisobject, Constants.GridTileType.eConvertToGold100);
					break;
				}
				ConvertToGold(thisobject);
			}
			else if(isConsumable)
			{
				thisobject.m_GridOccupy.Clear();
				ConsumeObject(thisobject);
				thisobject.m_WarpPiece = false;
			}
			else
			{
				thisobject.transform.localPosition = ReturnGridSpaceToWorldSpace(xloc, yloc);
				
				if(!m_InventoryItems.Contains(thisobject))
				{
					m_InventoryItems.Add(thisobject);
				}
				else
				{
					// Releases the cells this piece held before. Callers that already released and
					// cleared m_GridOccupy make this a no-op, which keeps the counters from being
					// lowered twice.
					RemoveFromGrid(thisobject.m_GridOccupy);
				}
				
				thisobject.m_GridOccupy.Clear();
				
				thisobject.m_GridOccupy.AddRange(thisPotentialOccupy);
				AddToGrid(thisobject.m_GridOccupy);
				
				int thisMultiplier = GetAllMultiplierCount(thisobject);
				thisobject.m_Multiplier = thisMultiplier;
			}
		}
		else
		{
			RemoveFromGrid(thisobject.m_GridOccupy);
			m_InventoryItems.Remove(thisobject);
			thisobject.m_GridOccupy.Clear();
			
			return false;
		}
		return true;
	}
	
	public void SetSelectedObject(LootObject thisobj)
	{
		m_SelectedObject = thisobj;
		
		m_ItemSpace = thisobj.m_ItemSpace;
	}
	
	/// <summary>
	/// Occupancy is a counter, not a flag. Every AddToGrid must be matched by one RemoveFromGrid on
	/// the same cells, or cells stay blocked or go negative.
	/// </summary>
	public void AddToGrid(List<int[]> addThese)
	{
		for(int i = 0; i < addThese.Count; i++)
		{
			m_Bag[addThese[i][0], addThese[i][1]].m_Occupied++;
		}
	}
	
	public void RemoveFromGrid(List<int[]> removeThese)
	{
		for(int i = 0; i < removeThese.Count; i++)
		{
			m_Bag[removeThese[i][0], removeThese[i][1]].m_Occupied--;
		}
	}
	
	/// <summary>
	/// Only increments, adding every item's cells on top of the current counts. It expects counters
	/// that do not already include these items.
	/// </summary>
	public void RefreshGrid()
	{
		for(int i = 0; i < m_InventoryItems.Count; i++)
		{
			List<int[]> thisOccupyArray = m_InventoryItems[i].m_GridOccupy;
			for(int j = 0; j < thisOccupyArray.Count; j++)
			{
				m_Bag[thisOccupyArray[j][0], thisOccupyArray[j][1]].m_Occupied++;
			}
		}
	}
	
	public bool TryGettingWarp(LootObject thisobject)
	{
		foreach(int[] gridArray in thisobject.m_GridOccupy)
		{
			Grid thisGrid = m_Bag[gridArray[0], gridArray[1]];
			if(thisGrid.m_GridType == Constants.GridTileType.eWarpBack)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the largest multiplier among the piece's cells, not their product. For example,
	/// cells with x2 and x4 give 4. A piece with no cells returns 1.
	/// </summary>
	public int GetAllMultiplierCount(LootObject thisobject)
	{
		int multiplierVal = 1;
		foreach(int[] gridArray in thisobject.m_GridOccupy)
		{
			Grid thisGrid = m_Bag[gridArray[0], gridArray[1]];
			if(thisGrid.m_GridType == Constants.GridTileType.eCountMultiplier || thisGrid.m_GridType == Constants.GridTileType.eCountMultiplierx3
				 || thisGrid.m_GridType == Constants.GridTileType.eCountMultiplierx4 || thisGrid.m_GridType == Constants.GridTileType.eCountMultiplierx5)
			{
				if(thisGrid.m_MultiplierCount > multiplierVal)
					multiplierVal = thisGrid.m_MultiplierCount;
			}
		}
		
		return multiplierVal;
	}
	
	/// <summary>
	/// Inverse of the cell lookup used when dragging. With a left start of -128, a bottom start of
	/// 922 and a cell size of 32, cell (2, 3) maps to (-64, 1018, 1).
	/// </summary>
	public Vector3 ReturnGridSpaceToWorldSpace(int xloc, int yloc)
	{
		return new Vector3(((float)xloc * m_CellSize) + m_LeftMostStart, ((float)yloc * m_CellSize) + m_BottomMostStart, 1.0f);
	}
	
	public void DragThisObject(LootObject thisObj)
	{
		// Adding half a cell before flooring rounds to the nearest cell. For example, x = -100
		// gives (-100 + 128 + 16) / 32 = 1.375, which floors to cell 1.
		int xloc = Mathf.FloorToInt((thisObj.transform.localPosition.x - m_LeftMostStart + (m_CellSize * 0.5f))/m_CellSize);
		int yloc = Mathf.FloorToInt((thisObj.transform.localPosition.y - m_BottomMostStart + (m_CellSize * 0.5f))/m_CellSize);
		
		// The dragged piece gives up its cells at once, so it never blocks its own hover test.
		RemoveFromGrid(thisObj.m_GridOccupy);
		thisObj.m_GridOccupy.Clear();
		
		// HoverEnter reruns only when the cell changes, so validity and multiplier hints stay as
		// they were while the piece moves within one cell.
		if(m_CurrentGridPointx != xloc || m_CurrentGridPointy != yloc)
		{
			m_CurrentGridPointx = xloc;
			m_CurrentGridPointy = yloc;
			if(m_SelectedObject != null)
			{
				HoverEnter(xloc, yloc);
			}	
		}
	}
	
	/// <summary>
	/// Does the same as DragThisObject but always reruns HoverEnter. It needs m_SelectedObject to
	/// be set, because HoverEnter reads it without checking.
	/// </summary>
	public void DragThisObjectForceUpdate(LootObject thisObj)
	{
		int xloc = Mathf.FloorToInt((thisObj.transform.localPosition.x - m_LeftMostStart + (m_CellSize * 0.5f))/m_CellSize);
		int yloc = Mathf.FloorToInt((thisObj.transform.localPosition.y - m_BottomMostStart + (m_CellSize * 0.5f))/m_CellSize);
		
		RemoveFromGrid(thisObj.m_GridOccupy);
		thisObj.m_GridOccupy.Clear();
		
		m_CurrentGridPointx = xloc;
		m_CurrentGridPointy = yloc;
		
		HoverEnter(xloc, yloc);
	}
	
	/// <summary>
	/// Places a piece at an explicit cell; AddDirt and AddPuddle use it for new pieces. It checks
	/// that every shape cell is in bounds and unoccupied. It hands the piece to TryDroppingObject
	/// only when the position is valid.
	/// </summary>
	public void TryToAddToGrid_Location(LootObject thisObject, ref bool refDestroyMe, int xloc, int yloc)
	{
		if(thisObject != null)
		{
			// The piece's own cells are released first, so they do not count as blocked in the
			// check below.
			RemoveFromGrid(thisObject.m_GridOccupy);
			
			List<int[]> thisItemSpace = thisObject.m_ItemSpace;
			
			List<int[]> thisPotentialOcuppyList = new List<int[]>();
			
			bool validLoc = true;
			
			bool warpColor = false;
			bool goldColor = false;
			
			for(int i = 0; i < thisItemSpace.Count; i++)
			{
				int[] reqSpace = new int[2] { thisItemSpace[i][0] + xloc, thisItemSpace[i][1] + yloc };
				
				//Check bounds of location
				if(reqSpace[0] >= 0 && reqSpace[0] < m_BagWidth &&
				   reqSpace[1] >= 0 && reqSpace[1] < m_BagHeight)
				{
					thisPotentialOcuppyList.Add(new int[2] { reqSpace[0], reqSpace[1] });
					
					if(m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eWarpBack)
					{
						warpColor = true;	
						thisObject.m_WarpPieceLocation.Add(new int[2] { reqSpace[0], reqSpace[1] });
					}
					else if(m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold50 || m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold75 || m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold100 )
					{
						goldColor = true;	
						thisObject.m_WarpPieceLocation.Add(new int[2] { reqSpace[0], reqSpace[1] });
					}
					
					if(m_Bag[reqSpace[0], reqSpace[1]].m_Occupied > 0)
					{
						validLoc = false;
					}
				}
				else
				{
					validLoc = false;
				}
			}
			
			if(validLoc)
			{
				thisObject.m_GridOccupy.Clear();
				thisObject.m_WarpPiece = warpColor;	
				thisObject.m_GoldPiece = goldColor;
				TryDroppingObject(thisObject, validLoc, xloc, yloc, thisPotentialOcuppyList);
			}
		}
	}
	
	/// <summary>
	/// Moves an already placed piece by the given cell offset, as used by gravity. It releases its
	/// cells and checks the shifted shape. If the new position is valid it places the piece there;
	/// if not, it takes its old cells back. Returns whether the move happened.
	/// </summary>
	public bool TryToAddToGrid_PieceMovement(LootObject thisObject, ref bool refDestroyMe, int xOffset, int yOffset)
	{
		if(thisObject != null && thisObject.m_CannotPlace == false)
		{
			int xloc = Mathf.FloorToInt((thisObject.transform.localPosition.x - m_LeftMostStart + (m_CellSize * 0.5f))/m_CellSize) + xOffset;
			int yloc = Mathf.FloorToInt((thisObject.transform.localPosition.y - m_BottomMostStart + (m_CellSize * 0.5f))/m_CellSize) + yOffset;
			
			RemoveFromGrid(thisObject.m_GridOccupy);
			
			// Pieces above this height report refDestroyMe and stop here.
			if(thisObject.transform.localPosition.y > 12000000)
			{
				refDestroyMe = true;
				return false;
			}
			
			thisObject.m_WarpPieceLocation.Clear();
			
			List<int[]> thisItemSpace = thisObject.m_ItemSpace;
			
			List<int[]> thisPotentialOcuppyList = new List<int[]>();
			
			bool validLoc = true;
			bool warpColor = false;
			bool goldColor = false;
			
			for(int i = 0; i < thisItemSpace.Count; i++)
			{
				int[] reqSpace = new int[2] { thisItemSpace[i][0] + xloc, thisItemSpace[i][1] + yloc };
				
				//Check bounds of location
				if(reqSpace[0] >= 0 && reqSpace[0] < m_BagWidth &&
				   reqSpace[1] >= 0 && reqSpace[1] < m_BagHeight)
				{
					thisPotentialOcuppyList.Add(new int[2] { reqSpace[0], reqSpace[1] });
					
					if(m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eWarpBack)
					{
						warpColor = true;	
						thisObject.m_WarpPieceLocation.Add(new int[2] { reqSpace[0], reqSpace[1] });
					}
					else if(m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold50 || m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold75 || m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold100 )
					{
						goldColor = true;	
						thisObject.m_WarpPieceLocation.Add(new int[2] { reqSpace[0], reqSpace[1] });
					}
					
					if(m_Bag[reqSpace[0], reqSpace[1]].m_Occupied > 0)
					{
						validLoc = false;
					}
				}
				else
				{
					validLoc = false;
				}
			}
			
			if(validLoc)
			{
				// m_GridOccupy is cleared before the call, so TryDroppingObject's own
				// RemoveFromGrid does not lower the counters a second time.
				thisObject.m_GridOccupy.Clear();
				thisObject.m_WarpPiece = warpColor;	
				thisObject.m_GoldPiece = goldColor;
				TryDroppingObject(thisObject, validLoc, xloc, yloc, thisPotentialOcuppyList);
			}
			else
			{
				// Restores the cells released above, since the piece stays where it was.
				AddToGrid(thisObject.m_GridOccupy);
			}
			
			return validLoc;
		}
		return false;
	}
	
	/// <summary>
	/// Drops a piece at its current position plus an offset. Unlike the movement version, it always
	/// calls TryDroppingObject, so an invalid spot removes the piece from the inventory instead of
	/// leaving it in place. Returns whether the spot was valid.
	/// </summary>
	public bool TryToAddToGrid(LootObject thisObject, ref bool refDestroyMe, int xOffset, int yOffset)
	{
		if(thisObject != null && thisObject.m_CannotPlace == false)
		{
			int xloc = Mathf.FloorToInt((thisObject.transform.localPosition.x - m_LeftMostStart + (m_CellSize * 0.5f))/m_CellSize) + xOffset;
			int yloc = Mathf.FloorToInt((thisObject.transform.localPosition.y - m_BottomMostStart + (m_CellSize * 0.5f))/m_CellSize) + yOffset;
			
			RemoveFromGrid(thisObject.m_GridOccupy);
			
			thisObject.m_GridOccupy.Clear();
			
			if(thisObject.transform.localPosition.y > 12000000)
			{
				refDestroyMe = true;
				return false;
			}
			
			List<int[]> thisItemSpace = thisObject.m_ItemSpace;
			
			List<int[]> thisPotentialOcuppyList = new List<int[]>();
			
			bool validLoc = true;
			bool warpColor = false;
			bool goldColor = false;
			
			for(int i = 0; i < thisItemSpace.Count; i++)
			{
				int[] reqSpace = new int[2] { thisItemSpace[i][0] + xloc, thisItemSpace[i][1] + yloc };
				
				//Check bounds of location
				if(reqSpace[0] >= 0 && reqSpace[0] < m_BagWidth &&
				   reqSpace[1] >= 0 && reqSpace[1] < m_BagHeight)
				{
				
					thisPotentialOcuppyList.Add(new int[2] { reqSpace[0], reqSpace[1] });
					
					if(m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eWarpBack)
					{
						warpColor = true;	
						thisObject.m_WarpPieceLocation.Add(new int[2] { reqSpace[0], reqSpace[1] });
					}
					else if(m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold50 || m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold75 || m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold100 )
					{
						goldColor = true;	
						thisObject.m_WarpPieceLocation.Add(new int[2] { reqSpace[0], reqSpace[1] });
					}
					
					if(m_Bag[reqSpace[0], reqSpace[1]].m_Occupied > 0)
					{
						validLoc = false;
					}
				}
				else
				{
					validLoc = false;
				}
			}
			thisObject.m_WarpPiece = warpColor;	
			thisObject.m_GoldPiece = goldColor;
			TryDroppingObject(thisObject, validLoc, xloc, yloc, thisPotentialOcuppyList);	
			
			return validLoc;
		}
		
		return false;
	}
	
	/// <summary>
	/// Evaluates the selected piece's shape placed at (xloc, yloc) and stores the result in shared
	/// fields for ItemDropped. A cell that is out of bounds or occupied makes the spot invalid.
	/// Warp and gold tiles override one another, and the last one found decides. The gold percent
	/// comes from the last gold tile seen. The multiplier is the largest tile count, and it is
	/// applied only to a valid normal placement.
	/// </summary>
	public void HoverEnter(int xloc, int yloc)
	{
		bool valid = true;
		bool warpColor = false;
		bool goldColor = false;
		
		m_PotentialOccupy.Clear();
		m_SelectedObject.m_WarpPieceLocation.Clear();
		m_SelectedObject.m_Multiplier = 1;
		
		int biggestMultiplier = 1;
		// Used only if a gold tile is found, and then replaced by that tile's percent.
		int thisPercentGold = 100;
		
		for(int i = 0; i < m_ItemSpace.Count; i++)
		{
			int[] reqSpace = new int[2] { m_ItemSpace[i][0] + xloc, m_ItemSpace[i][1] + yloc };
			
			//Check bounds of location
			if(reqSpace[0] >= 0 && reqSpace[0] < m_BagWidth &&
			   reqSpace[1] >= 0 && reqSpace[1] < m_BagHeight)
			{
				m_PotentialOccupy.Add(new int[2] { reqSpace[0], reqSpace[1] });
				
				if(m_Bag[reqSpace[0], reqSpace[1]].m_Occupied > 0)
				{
					valid = false;
				}
				
				if(m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eWarpBack)
				{
					warpColor = true;	
					goldColor = false;
					m_SelectedObject.m_WarpPieceLocation.Add(new int[2] { reqSpace[0], reqSpace[1]});
				}else if(m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold50 || m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold75 || m_Bag[reqSpace[0], reqSpace[1]].m_GridType == Constants.GridTileType.eConvertToGold100 )
				{
					goldColor = true;	
					warpColor = false;
					
					m_SelectedObject.m_WarpPieceLocation.Add(new int[2] { reqSpace[0], reqSpace[1]});
					thisPercentGold = m_Bag[reqSpace[0], reqSpace[1]].m_PercentCost;
				}
				
				if(m_Bag[reqSpace[0], reqSpace[1]].m_MultiplierCount > biggestMultiplier)
				{ 
					biggestMultiplier = m_Bag[reqSpace[0], reqSpace[1]].m_MultiplierCount;
				}
			}
			else
			{
				valid = false;
			}
		}
		
		// Warp and gold tiles mark the drop as acceptable even over occupied or out-of-bounds
		// cells, matching the special handling in TryDroppingObject.
		if(warpColor)
		{
			m_InValidLocation = true;
			m_SelectedObject.m_WarpPiece = true;
		}
		else if(goldColor)
		{
			m_InValidLocation = true;
			m_SelectedObject.m_WarpPiece = false;
			m_SelectedObject.m_GoldPiece = true;
			if(m_InValidLocation)
			{
				m_SelectedObject.m_GoldPercent = thisPercentGold;	
			}
		}
		else 
		{
			m_InValidLocation = valid;
			m_SelectedObject.m_WarpPiece = false;
			m_SelectedObject.m_GoldPiece = false;
			if(m_InValidLocation)
			{
				m_SelectedObject.m_Multiplier = biggestMultiplier;
			}
		}
	}
	
	public void HoverExit()
	{
		m_PotentialOccupy.Clear();
	}
	
	/// <summary>
	/// Matches by myid rather than by reference.
	/// </summary>
	public bool IsInInventory(LootObject thisObject)
	{
		for(int i = 0; i < m_InventoryItems.Count; i++)
		{
			if(m_InventoryItems[i].myid == thisObject.myid)
				return true;
		}
		
		return false;
	}
}
