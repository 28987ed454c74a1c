/*
 * A Unity component for one multi-cell loot piece that sits outside or inside an inventory grid.
 * Unless SetAsPuddle or SetAsDirt runs first, Start picks a random equipment id from the current
 * dungeon, fills m_ItemSpace with cell offsets through CalculatePieceDimen, spawns one ItemGrid
 * child per offset, centres the item sprite over them, sizes the piece and registers it in the
 * static m_AllLootObjects. Each frame Update applies the active dungeon effect: gold shimmer,
 * puddle fade, mist fade, darkness reset and a one-time freeze. UpdateAllPieces asks
 * InventoryScript whether each registered piece fits, then moves it between PuzzlePieceManager's
 * list and the inventory and recolours it. The rotate methods turn the offsets, the child cells
 * and the sprite by 90 degrees in step, and DestroyMe unhooks the piece from the grid, inventory,
 * manager and registry.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootObject : MonoBehaviour{

	/// <summary>
	/// Prefab cloned once per occupied cell. Each clone becomes a child ItemGrid in m_Pieces.
	/// </summary>
	public ItemGrid m_Template;
	/// <summary>
	/// Only a reference to this field appears here.
	/// </summary>
	public int uiindex;
	/// <summary>
	/// Toggles between 0 and 1 on every rotation in either direction, so it records only whether
	/// the piece is turned a quarter from its start.
	/// </summary>
	public int rotationIndex;
	/// <summary>
	/// Sprite rotation in degrees. Clockwise turns subtract 90 and counter-clockwise turns add 90,
	/// and each direction resets to 0 when it reaches a full turn.
	/// </summary>
	public float m_CurrentRotation;
	/// <summary>
	/// While true, UpdatePieces does not try to place the piece and only recolours it from
	/// InventoryScript.m_InValidLocation.
	/// </summary>
	public bool m_Selected;
	public bool m_WarpPiece;
	public bool m_GoldPiece;
	/// <summary>
	/// Copied from the static count in Start. Puddle and dirt pieces skip that step and keep 0.
	/// </summary>
	public int myid;
	public bool m_CannotPlace;
	public ItemGrid m_PivotLocation;
	public GameObject m_thisImage;
	public string m_LootName;
	public float m_Height;
	public float m_Width;
	/// <summary>
	/// Equipment record chosen for this piece. Its puzzle_category and rotate fields decide the
	/// shape.
	/// </summary>
	public EquipmentData m_ThisPiece;
	public string m_ItemID;
	public int pieceColor;
	/// <summary>
	/// Set by SetAsPuddle and SetAsDirt so that the later Start call returns at once and keeps
	/// their setup instead of rolling random loot.
	/// </summary>
	private bool m_Initialized	= false;
	public bool m_IsDirt		= false;
	public bool m_IsPuddle		= false;
	public bool m_DoNotAddToInventory	= false;

	/// <summary>
	/// Latch so that SetAsFrozen runs only once, the first frame the piece is found in the
	/// inventory under the Freeze effect. Nothing here clears it.
	/// </summary>
	private bool m_IsFrozen;


	protected Constants.GridTileType GridTileType = Constants.GridTileType.eNormal;
	/// <summary>
	/// Cell offsets {x, y} from the pivot cell (0,0), in grid units. Every shape lists (0,0) first,
	/// and rotation changes the entries in place.
	/// </summary>
	public List<int[]> m_ItemSpace 			= new List<int[]>();
	/// <summary>
	/// Grid cells the piece holds. Both rotate methods and DestroyMe pass it to
	/// InventoryScript.RemoveFromGrid and then clear it.
	/// </summary>
	public List<int[]> m_GridOccupy 		= new List<int[]>();
	public List<Vector2> m_RotationVector 	= new List<Vector2>();
	/// <summary>
	/// ItemGrid children. Start builds them in the same order as m_ItemSpace, and the rotate
	/// methods index both lists with the same i.
	/// </summary>
	public List<ItemGrid> m_Pieces 			= new List<ItemGrid>();
	/// <summary>
	/// Values above 1 switch the cells to the shimmer in UpdateColoringSpecial, and UpdatePieces
	/// then leaves their colour alone when placed.
	/// </summary>
	public int m_Multiplier 				= 1; // for gold pieces
	public int m_GoldPercent 				= 50;
	public List<int[]> m_WarpPieceLocation 	= new List<int[]>();
	/// <summary>
	/// Start sets this from the dungeon's decay_speed. Puddle and dirt set it very large instead.
	/// </summary>
	public float m_DecayTimer 				= 3f;
	public int rarityLevel					= 1;

	/// <summary>
	/// Base cell colours indexed by pieceColor: 0 is the default, 1 is for the weapon category and
	/// 2 is for the other category.
	/// </summary>
	private Color[] m_PieceColor 			= new Color[]{	new Color( 0.3f , 168.0f/255.0f , 0.5f, 1.0f),
															new Color( 0.0f/255.0f , 115.0f/255.0f , 250.0f/255.0f, 1.0f),
															new Color( 150.0f/255.0f , 36.0f/255.0f , 232.0f/255.0f, 1.0f)};
	public bool m_Selectable 				= true;
	/// <summary>
	/// Colour the cells were first given. SetDarkness scales this value rather than the current
	/// colour, so repeated darkening does not compound.
	/// </summary>
	public Color m_StartColor 				= new Color(1.0f , 1.0f , 1.0f, 1.0f);


	/// <summary>
	/// Puddle life in seconds, counted down by PuddleLogic. The ratio to m_PuddleTimeMax gives the
	/// fade alpha.
	/// </summary>
	public float m_PuddleTime 				= 3.0f;
	public float m_PuddleTimeMax 			= 3.0f;

	/// <summary>
	/// Mist countdown read by MistLogic as the ratio m_MistTime / m_MistTimeMax.
	/// </summary>
	public float m_MistTime 				= 3.0f;
	public float m_MistTimeMax 				= 3.0f;

	/// <summary>
	/// Turns this object into a fixed single-cell puddle that cannot be selected. It must run
	/// before Start so that m_Initialized stops the random-loot setup. Unlike Start, it does not
	/// take an id or add the piece to m_AllLootObjects.
	/// </summary>
	public void SetAsPuddle(){
		m_Initialized = true;
		m_IsPuddle = true;
		m_Selectable = false;

		// Replaces m_ThisPiece with the fixed "puddle00" entry, so the shape comes from that
		// record's puzzle_category.
		EquipmentData newPuzzlePiece = DataGlobals.Instance.GetEquipmentById("puddle00");
		m_ThisPiece = newPuzzlePiece;
		m_thisImage.GetComponent<tk2dSprite>().SetSprite(newPuzzlePiece.puzzle_sprite);
		CalculatePieceDimen(newPuzzlePiece);

		// A very large decay time, so the puddle does not decay that way. It is removed by
		// PuddleLogic's own timer.
		m_DecayTimer = 10000000;
		m_DoNotAddToInventory = true;
		float cellSize = InventoryScript.Instance.m_CellSize;

		float maxX = 0.0f;
		float minX = 0.0f;
		float maxY = 0.0f;
		float minY = 0.0f;
		// Builds only the first offset, so whatever the shape, the puddle gets one cell. That
		// entry is (0,0) because every shape starts with it and quarter turns keep (0,0) fixed.
		for(int i = 0; i < 1; i++){
			ItemGrid tempItemGrid = (ItemGrid)Instantiate(m_Template, this.transform.position , Quaternion.identity);
			if(m_ItemSpace[i][0] == 0 && m_ItemSpace[i][1] == 0){
				m_PivotLocation = tempItemGrid;

			}
			tempItemGrid.m_xLocation = m_ItemSpace[i][0];
			tempItemGrid.m_yLocation = m_ItemSpace[i][1];
			tempItemGrid.transform.SetParent(this.transform, false);
			tempItemGrid.transform.localPosition = new Vector3(tempItemGrid.m_xLocation*cellSize , tempItemGrid.m_yLocation*cellSize , 1.0f);
			tempItemGrid.GetComponent<tk2dSlicedSprite>().color = new Color(54.0f/255.0f , 116.0f/255.0f , 229.0f/255.0f , 1.0f);
			m_StartColor = new Color(54.0f/255.0f , 116.0f/255.0f , 229.0f/255.0f , 1.0f);
			
			m_Pieces.Add(tempItemGrid);

			if(tempItemGrid.m_xLocation < minX){
				minX = tempItemGrid.m_xLocation;
			}
			if(tempItemGrid.m_xLocation > maxX){
				maxX = tempItemGrid.m_xLocation;
			}

			if(tempItemGrid.m_yLocation < minY){
				minY = tempItemGrid.m_yLocation;
			}
			
			if(tempItemGrid.m_yLocation > maxY){
				maxY = tempItemGrid.m_yLocation;
			}
		}

		// With the single cell at (0,0), all bounds stay 0, so the sprite sits at the origin and
		// the width and height both equal one cellSize.
		float thisOffset = -minX;

		float newMaxX = (maxX + minX)/2.0f;

		float newminY = -minY;
		float newMaxY = (maxY + minY)/2.0f;


		m_thisImage.transform.localPosition = new Vector3( newMaxX * cellSize,newMaxY * cellSize , 0.0f);

		m_Width = ((maxX - minX) + 1.0f) * cellSize;
		m_Height = (maxY - minY + 1.0f) * cellSize;
	}


	/// <summary>
	/// Same setup as SetAsPuddle, using the "coal00" entry and a brown cell. The piece stays
	/// selectable, and it also must run before Start.
	/// </summary>
	public void SetAsDirt(){
		m_Initialized = true;
		m_IsDirt = true;

		EquipmentData newPuzzlePiece = DataGlobals.Instance.GetEquipmentById("coal00");
		m_ThisPiece = newPuzzlePiece;
		m_thisImage.GetComponent<tk2dSprite>().SetSprite(newPuzzlePiece.puzzle_sprite);
		CalculatePieceDimen(newPuzzlePiece);

		m_DecayTimer = 10000000; // Dirt does not go away
		m_DoNotAddToInventory = true;
		float cellSize = InventoryScript.Instance.m_CellSize;

		float maxX = 0.0f;
		float minX = 0.0f;
		float maxY = 0.0f;
		float minY = 0.0f;
		// One cell only, as in SetAsPuddle.
		for(int i = 0; i < 1; i++){
			ItemGrid tempItemGrid = (ItemGrid)Instantiate(m_Template, this.transform.position , Quaternion.identity);
			if(m_ItemSpace[i][0] == 0 && m_ItemSpace[i][1] == 0){
				m_PivotLocation = tempItemGrid;

			}
			tempItemGrid.m_xLocation = m_ItemSpace[i][0];
			tempItemGrid.m_yLocation = m_ItemSpace[i][1];
			tempItemGrid.transform.SetParent(this.transform, false);
			tempItemGrid.transform.localPosition = new Vector3(tempItemGrid.m_xLocation*cellSize , tempItemGrid.m_yLocation*cellSize , 1.0f);
			tempItemGrid.GetComponent<tk2dSlicedSprite>().color = new Color(177.0f/255.0f , 87.0f/255.0f , 0.0f , 1.0f);
			m_StartColor = new Color(177.0f/255.0f , 87.0f/255.0f , 0.0f , 1.0f);
			
			m_Pieces.Add(tempItemGrid);

			if(tempItemGrid.m_xLocation < minX){
				minX = tempItemGrid.m_xLocation;
			}
			if(tempItemGrid.m_xLocation > maxX){
				maxX = tempItemGrid.m_xLocation;
			}

			if(tempItemGrid.m_yLocation < minY){
				minY = tempItemGrid.m_yLocation;
			}
			
			if(tempItemGrid.m_yLocation > maxY){
				maxY = tempItemGrid.m_yLocation;
			}
		}

		float thisOffset = -minX;

		float newMaxX = (maxX + minX)/2.0f;

		float newminY = -minY;
		float newMaxY = (maxY + minY)/2.0f;


		m_thisImage.transform.localPosition = new Vector3( newMaxX * cellSize,newMaxY * cellSize , 0.0f);

		m_Width = ((maxX - minX) + 1.0f) * cellSize;
		m_Height = (maxY - minY + 1.0f) * cellSize;
	}


	/// <summary>
	/// Random-loot setup, skipped when a puddle or dirt setup already ran. It uses DataGlobals and
	/// InventoryScript, so both singletons must exist first.
	/// </summary>
	void Start(){
		if(m_Initialized){
			return;
		}
		// Gives each piece a distinct id from the shared static count.
		myid = count;
		count++;

		m_RotationVector.Add(new Vector2(1.0f ,-1.0f));
		m_RotationVector.Add(new Vector2(-1.0f ,1.0f));
		int randomRotation = UnityEngine.Random.Range(0,13);

		DungeonData currentDungeon = DataGlobals.Instance.GetCurrentDungeonData();
		m_ItemID = currentDungeon.GetRandomEquipmentId();
		EquipmentData newPuzzlePiece = DataGlobals.Instance.GetEquipmentById(m_ItemID);
		m_ThisPiece = newPuzzlePiece;
		m_thisImage.GetComponent<tk2dSprite>().SetSprite(newPuzzlePiece.puzzle_sprite);
		// Fills m_ItemSpace, which the cell loop below relies on.
		CalculatePieceDimen(newPuzzlePiece);

		m_DecayTimer = currentDungeon.decay_speed;

		// The category picks the colour index. Any category besides weapon and other keeps
		// pieceColor at its field value, 0 unless set beforehand.
		if(newPuzzlePiece.category == "weapon"){
			pieceColor = 1;
		}
		else if(newPuzzlePiece.category == "other"){
			pieceColor = 2;
		}

		float cellSize = InventoryScript.Instance.m_CellSize;

		// The bounds start at 0 rather than at the first cell. This is correct because (0,0) is
		// always one of the offsets, so 0 lies within the true range.
		float maxX = 0.0f;
		float minX = 0.0f;
		float maxY = 0.0f;
		float minY = 0.0f;
		for(int i = 0; i < m_ItemSpace.Count; i++){
			ItemGrid tempItemGrid = (ItemGrid)Instantiate(m_Template, this.transform.position , Quaternion.identity);
			// The (0,0) cell becomes the pivot that the other offsets are measured from.
			if(m_ItemSpace[i][0] == 0 && m_ItemSpace[i][1] == 0){
				m_PivotLocation = tempItemGrid;

			}
			tempItemGrid.m_xLocation = m_ItemSpace[i][0];
			tempItemGrid.m_yLocation = m_ItemSpace[i][1];
			tempItemGrid.transform.SetParent(this.transform, false);
			// Each cell is placed at its offset times cellSize. The z value of 1 keeps it behind
			// the item sprite, which sits at z 0.
			tempItemGrid.transform.localPosition = new Vector3(tempItemGrid.m_xLocation*cellSize , tempItemGrid.m_yLocation*cellSize , 1.0f);
			tempItemGrid.GetComponent<tk2dSlicedSprite>().color = m_PieceColor[pieceColor];
			m_StartColor = m_PieceColor[pieceColor];
			
			m_Pieces.Add(tempItemGrid);

			if(tempItemGrid.m_xLocation < minX){
				minX = tempItemGrid.m_xLocation;
			}
			if(tempItemGrid.m_xLocation > maxX){
				maxX = tempItemGrid.m_xLocation;
			}

			if(tempItemGrid.m_yLocation < minY){
				minY = tempItemGrid.m_yLocation;
			}
			
			if(tempItemGrid.m_yLocation > maxY){
				maxY = tempItemGrid.m_yLocation;
			}
		}

		// Midpoint of the cell bounds, used to centre the sprite. For example, e4_2x3_L has x from
		// 0 to 1 and y from 0 to 2, so the sprite goes to (0.5, 1) times cellSize, and the piece
		// measures 2 by 3 cells.
		float newMaxX = (maxX + minX)/2.0f;

		float newMaxY = (maxY + minY)/2.0f;


		m_thisImage.transform.localPosition = new Vector3( newMaxX * cellSize,newMaxY * cellSize , 0.0f);

		m_Width = ((maxX - minX) + 1.0f) * cellSize;
		m_Height = (maxY - minY + 1.0f) * cellSize;
		m_Selected = false;
		m_WarpPiece = false;

		// Only pieces registered here are visited by UpdateAllPieces.
		m_AllLootObjects.Add(this);
	}






	/// <summary>
	/// Runs the effect handlers in a fixed order. Each handler, except the shimmer, returns early
	/// unless its own dungeon effect is active.
	/// </summary>
	void Update(){
		UpdateColoringSpecial();
	
		if(m_IsPuddle){
			PuddleLogic();
		}

		MistLogic();

		DarknessLogic();

		// Checks m_IsFrozen before IsFrozen so that the inventory lookup stops once the piece has
		// frozen.
		if(InventoryScript.Instance.m_DungeonEffect == Constants.DungeonEffect.Freeze
			&& !m_IsFrozen
			&& IsFrozen()){
			m_IsFrozen = true;
			SetAsFrozen();
		}
	}


	/// <summary>
	/// Passes the freeze to every child cell.
	/// </summary>
	public void SetAsFrozen(){
		for(int i = 0; i < m_Pieces.Count; i++){
			m_Pieces[i].SetAsFrozen();
		}
	}

	/// <summary>
	/// True only under the Freeze effect and while InventoryScript reports this piece as in the
	/// inventory.
	/// </summary>
	public bool IsFrozen(){
		if(InventoryScript.Instance.m_DungeonEffect != Constants.DungeonEffect.Freeze){
			return false;
		}

		return InventoryScript.Instance.IsInInventory(this);
	}


	/// <summary>
	/// Shared counter for myid. Only Start increments it.
	/// </summary>
	public static int count = 0;

	/// <summary>
	/// Registry walked by UpdateAllPieces. Start adds to it and DestroyMe removes from it.
	/// </summary>
	public static List<LootObject> m_AllLootObjects = new List<LootObject>();

	/// <summary>
	/// Under Dark_And_Light, a piece outside the inventory gets its sprite reset to opaque white. A
	/// piece inside the inventory is left as it is here.
	/// </summary>
	public void DarknessLogic(){
		if(InventoryScript.Instance.m_DungeonEffect != Constants.DungeonEffect.Dark_And_Light){
			return;
		}
		
		if(!(InventoryScript.Instance.IsInInventory(this))){
			m_thisImage.GetComponent<tk2dSprite>().color = new Color(1.0f , 1.0f , 1.0f , 1.0f);
			return;
		}		
	}

	/// <summary>
	/// Fades the first cell and the child named "Sprite0" by the remaining fraction of
	/// m_PuddleTime. For example, 1.5 seconds left out of 3 gives alpha 0.5, and at 0 or below the
	/// piece destroys itself.
	/// </summary>
	public void PuddleLogic(){
		if(InventoryScript.Instance.m_DungeonEffect != Constants.DungeonEffect.Puddles){
			return;
		}
			m_PuddleTime -= Time.deltaTime;
			m_Pieces[0].GetComponent<tk2dSlicedSprite>().color = new Color(54.0f/255.0f , 116.0f/255.0f , 229.0f/255.0f , m_PuddleTime / m_PuddleTimeMax);
			this.transform.Find("Sprite0").GetComponent<tk2dSprite>().color = new Color(1.0f , 1.0f , 1.0f , m_PuddleTime / m_PuddleTimeMax);
			if(m_PuddleTime <= 0){
				DestroyMe();
			}
	}

	/// <summary>
	/// Fades the item sprite linearly with time. After 1 second of a 3-second mist, alpha is 2/3.
	/// The counter is not clamped and does not destroy the piece.
	/// </summary>
	public void MistLogic(){
		if(InventoryScript.Instance.m_DungeonEffect != Constants.DungeonEffect.Mist){
			return;
		}

			m_MistTime -= Time.deltaTime;
			m_thisImage.GetComponent<tk2dSprite>().color = new Color(1.0f , 1.0f , 1.0f , m_MistTime / m_MistTimeMax);
	}

	/// <summary>
	/// Running time in seconds for the gold shimmer. It grows only while m_Multiplier is above 1.
	/// </summary>
	private float m_OscilateValue;
	/// <summary>
	/// Gold pieces keep red and blue at 0.5 and drive green between 0.5 and 1.5. Each cell is
	/// phase-shifted by 0.75 times its row, so the shimmer ripples across rows.
	/// </summary>
	public void UpdateColoringSpecial(){
		if(m_Multiplier > 1){
			m_OscilateValue +=  Time.deltaTime;
			for(int i = 0; i < m_Pieces.Count; i++){
				m_Pieces[i].GetComponent<tk2dSlicedSprite>().color = new Color(0.5f , 0.5f + OscilateValue(6.0f , m_Pieces[i].m_yLocation*0.75f) , 0.5f);
			}
		}
	}

	/// <summary>
	/// Appends the offsets for the piece's shape to m_ItemSpace, then turns them clockwise
	/// newPuzzlePiece.rotate times. It appends rather than replaces, so the list is expected to be
	/// empty on entry.
	/// </summary>
	public void CalculatePieceDimen(EquipmentData newPuzzlePiece){
		switch(newPuzzlePiece.puzzle_category){
			case Constants.PieceType.e1_1x1_single:
				m_ItemSpace.Add(new int[]{0,0});
				break;
			case Constants.PieceType.e2_1x2_double:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				break;
			case Constants.PieceType.e3_1x3_line:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,-1});
				break;
			case Constants.PieceType.e3_2x2_L:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,0});
				break;
			case Constants.PieceType.e3_2x2_L_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{-1,0});
				break;
			case Constants.PieceType.e4_2x2_block:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{1,0});
				break;
			case Constants.PieceType.e4_2x3_L:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{1,0});
				break;
			case Constants.PieceType.e4_2x3_L_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{-1,0});
				break;
			case Constants.PieceType.e4_3x2_S_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{-1,1});
				break;
			case Constants.PieceType.e4_3x2_S:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,1});
				break;
			case Constants.PieceType.e4_1x4_line:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{0,-1});
				break;
			case Constants.PieceType.e4_2x3_T:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{-1,0});
				break;
			case Constants.PieceType.e5_2x4_h:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				break;
			case Constants.PieceType.e5_2x4_h_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				break;
			case Constants.PieceType.e5_2x3_b:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				break;
			case Constants.PieceType.e5_2x3_b_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				break;
			case Constants.PieceType.e5_3x3_L:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{2,0});
				break;
			case Constants.PieceType.e5_3x3_L_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-2,0});
				break;
			case Constants.PieceType.e5_3x3_S:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{-1,-1});
				break;
			case Constants.PieceType.e5_3x3_S_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{1,-1});
				break;
			case Constants.PieceType.e5_3x3_T:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,-2});
				break;
			case Constants.PieceType.e5_3x2_u:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				m_ItemSpace.Add(new int[]{-1,-1});
				break;
			case Constants.PieceType.e5_3x3_m:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,1});
				break;
			case Constants.PieceType.e6_3x3_Y:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				break;
			case Constants.PieceType.e6_4x2_hat:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{2,0});
				break;
			case Constants.PieceType.e6_4x2_u:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{2,0});
				m_ItemSpace.Add(new int[]{2,-1});
				break;
			case Constants.PieceType.e6_2x5_L:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,-2});
				m_ItemSpace.Add(new int[]{1,-2});
				break;
			case Constants.PieceType.e6_2x5_L_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,-2});
				m_ItemSpace.Add(new int[]{-1,-2});
				break;
			case Constants.PieceType.e6_3x4_h:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{-1,2});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				break;
			case Constants.PieceType.e6_3x4_h_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{1,2});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				break;
			case Constants.PieceType.e6_2x4_b:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				break;
			case Constants.PieceType.e6_3x2_block:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				break;
			case Constants.PieceType.e6_2x4_b_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				break;
			case Constants.PieceType.e7_4x2_6:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{2,0});
				m_ItemSpace.Add(new int[]{2,-1});
				break;
			case Constants.PieceType.e7_4x2_6_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-2,0});
				m_ItemSpace.Add(new int[]{-2,-1});
				break;
			case Constants.PieceType.e7_2x5_b:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{0,3});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				break;
			case Constants.PieceType.e7_2x5_b_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{0,3});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,-1});
				break;
			case Constants.PieceType.e7_4x3_G:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{-1,2});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{2,1});
				break;
			case Constants.PieceType.e7_4x3_G_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{1,2});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-2,1});
				break;
			case Constants.PieceType.e7_3x4_q:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,-2});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{-2,0});
				m_ItemSpace.Add(new int[]{-2,1});
				break;
			case Constants.PieceType.e7_3x4_q_rev:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,-2});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{2,0});
				m_ItemSpace.Add(new int[]{2,1});
				break;
			case Constants.PieceType.e7_3x4_sword:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{0,3});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{-1,0});
				break;
			case Constants.PieceType.e7_3x3_shield:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{-1,1});
				break;
			case Constants.PieceType.e9_3x3_block:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{-1,-1});
				break;
			case Constants.PieceType.eX_4x4_armor:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{1,2});
				m_ItemSpace.Add(new int[]{-1,-1});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{2,-1});
				m_ItemSpace.Add(new int[]{2,1});
				break;
			case Constants.PieceType.eX_4x4_ring:
				m_ItemSpace.Add(new int[]{0,0});
				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{2,0});
				m_ItemSpace.Add(new int[]{2,1});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{-1,2});
				m_ItemSpace.Add(new int[]{2,2});
				m_ItemSpace.Add(new int[]{0,3});
				m_ItemSpace.Add(new int[]{1,3});
				break;
			case Constants.PieceType.eX_4x5_spider:
				m_ItemSpace.Add(new int[]{0,0});

				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{0,1});

				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});
				m_ItemSpace.Add(new int[]{1,1});

				m_ItemSpace.Add(new int[]{-1,-1});
				m_ItemSpace.Add(new int[]{-1,-2});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{-1,2});

				m_ItemSpace.Add(new int[]{2,-1});
				m_ItemSpace.Add(new int[]{2,-2});
				m_ItemSpace.Add(new int[]{2,1});
				m_ItemSpace.Add(new int[]{2,2});
				break;
			case Constants.PieceType.eX_5x4_U:
				m_ItemSpace.Add(new int[]{0,0});

				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{-1,0});

				m_ItemSpace.Add(new int[]{1,-1});
				m_ItemSpace.Add(new int[]{2,-1});
				m_ItemSpace.Add(new int[]{-1,-1});
				m_ItemSpace.Add(new int[]{-2,-1});

				m_ItemSpace.Add(new int[]{-1,-2});
				m_ItemSpace.Add(new int[]{1,-2});

				m_ItemSpace.Add(new int[]{-1,-3});
				m_ItemSpace.Add(new int[]{1,-3});
				break;
			case Constants.PieceType.eX_3x3_H:
				m_ItemSpace.Add(new int[]{0,0});

				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,1});
				m_ItemSpace.Add(new int[]{-1,-1});

				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{1,-1});
				break;
			case Constants.PieceType.eX_4x3_helm:
				m_ItemSpace.Add(new int[]{0,0});

				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-1,1});

				m_ItemSpace.Add(new int[]{0,-1});

				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{1,-1});

				m_ItemSpace.Add(new int[]{2,0});
				m_ItemSpace.Add(new int[]{2,1});
				break;
			case Constants.PieceType.eX_5x3_cane:
				m_ItemSpace.Add(new int[]{0,0});

				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{-2,0});
				m_ItemSpace.Add(new int[]{-3,0});

				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{0,-1});

				m_ItemSpace.Add(new int[]{1,1});
				m_ItemSpace.Add(new int[]{1,-1});
				break;
			case Constants.PieceType.eX_4x4_cross:
				m_ItemSpace.Add(new int[]{0,0});

				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{2,0});

				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,1});

				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{1,-1});

				m_ItemSpace.Add(new int[]{0,-2});
				m_ItemSpace.Add(new int[]{1,-2});
				break;
			case Constants.PieceType.eX_4x4_T:
				m_ItemSpace.Add(new int[]{0,0});

				m_ItemSpace.Add(new int[]{-1,0});
				m_ItemSpace.Add(new int[]{1,0});
				m_ItemSpace.Add(new int[]{2,0});

				m_ItemSpace.Add(new int[]{0,-1});
				m_ItemSpace.Add(new int[]{-1,-1});
				m_ItemSpace.Add(new int[]{1,-1});
				m_ItemSpace.Add(new int[]{2,-1});

				m_ItemSpace.Add(new int[]{0,1});
				m_ItemSpace.Add(new int[]{1,1});

				m_ItemSpace.Add(new int[]{0,2});
				m_ItemSpace.Add(new int[]{1,2});
				break;
			// Unknown shapes fall back to a single cell.
			default:
				m_ItemSpace.Add(new int[]{0,0});
				break;
		}
		// Each pass maps (x, y) to (y, -x), a quarter turn clockwise with y pointing up, the same
		// mapping as RotateClockWise. For example, (1,0) becomes (0,-1) and (0,1) becomes (1,0).
		for(int i = 0; i < newPuzzlePiece.rotate; i++){
			for(int j = 0; j < m_ItemSpace.Count; j++){
				int temp = m_ItemSpace[j][0];
				m_ItemSpace[j][0] = m_ItemSpace[j][1];
				m_ItemSpace[j][1] = -temp;
			}
		}
	}

	/// <summary>
	/// Operates on every registered piece, not only this one. If UpdatePieces destroys a piece, the
	/// list shrinks and the next piece slides into slot i, so i is stepped back to avoid skipping
	/// it. InventoryScript.ClearFilledLogic runs once, after all pieces are processed.
	/// </summary>
	public void UpdateAllPieces(){
		for(int i = 0; i < m_AllLootObjects.Count; i++){
			int countBefore = m_AllLootObjects.Count;
			m_AllLootObjects[i].UpdatePieces();
			if(m_AllLootObjects.Count < countBefore){
				i--;
			}
		}

		InventoryScript.Instance.ClearFilledLogic();
	}

	/// <summary>
	/// Returns a value from 0 to 1 following sin(t × oscilateMult). t is wrapped by 6.28 to stay
	/// small. At t = 0 the result is 0.5.
	/// </summary>
	private float OscilateValue(float oscilateMult , float oscilateOffset){
		float t = m_OscilateValue + oscilateOffset;
		t %= 6.28f;
		return 0.5f + 0.5f * Mathf.Sin(t * oscilateMult);
	}



	/// <summary>
	/// For a piece that is not being held, asks the grid whether it fits at its current spot with
	/// zero offset. The answer, or the destroy flag, decides where the piece is listed and how it
	/// is coloured.
	/// </summary>
	public void UpdatePieces(){
		if(!m_Selected){
			bool destroy = false;
			bool validLocation = InventoryScript.Instance.TryToAddToGrid (this , ref destroy , 0 , 0);

			// TryToAddToGrid can ask for removal through the ref flag. The early return stops any
			// further use of the destroyed piece.
			if(destroy){
				DestroyMe();
				return;
			}
		
			// A fitting piece leaves the manager's list and joins the inventory. Gold pieces keep
			// their shimmer colour.
			if(validLocation){
				if(m_Multiplier == 1){
					for(int i = 0; i < m_Pieces.Count; i++){
						m_Pieces[i].GetComponent<tk2dSlicedSprite>().color = m_PieceColor[pieceColor];
					}
				}
				PuzzlePieceManager.Instance.RemoveFromList(this);
				InventoryScript.Instance.AddToInventory(this);
			}
			else{
				Color tempColor = Color.red;

				// A misfit that is being moved shows red. A misfit at rest goes back to the
				// manager's list, leaves the inventory and shows its base colour.
				if(PuzzlePieceManager.Instance.m_PuzzleInMotion != this){
					PuzzlePieceManager.Instance.AddToList(this);
					InventoryScript.Instance.RemoveFromInventory(this);

					tempColor = m_PieceColor[pieceColor];
				}

				for(int i = 0; i < m_Pieces.Count; i++){
					m_Pieces[i].GetComponent<tk2dSlicedSprite>().color = tempColor;
				}
			}
		}
		else{
			if(InventoryScript.Instance.m_InValidLocation){
				for(int i = 0; i < m_Pieces.Count; i++){
					m_Pieces[i].GetComponent<tk2dSlicedSprite>().color = m_PieceColor[pieceColor];
				}
			}
			else{
				for(int i = 0; i < m_Pieces.Count; i++){
					m_Pieces[i].GetComponent<tk2dSlicedSprite>().color = Color.red;
				}
			}
		}
	}

	/// <summary>
	/// Frees the old footprint first, so the grid does not keep the pre-rotation cells. It then
	/// marks this as the moving piece. The loop assumes m_Pieces and m_ItemSpace have the same
	/// length and order, as Start builds them.
	/// </summary>
	public void RotateClockWise(){
		InventoryScript.Instance.RemoveFromGrid(m_GridOccupy);
		m_GridOccupy.Clear();
		PuzzlePieceManager.Instance.m_PuzzleInMotion = this;
		m_CannotPlace = false;
		m_CurrentRotation -= 90.0f;
		// For example, -270 minus 90 gives -360, which resets to 0.
		if(m_CurrentRotation <= -360.0f){
			m_CurrentRotation = 0.0f;
		}

		m_thisImage.transform.eulerAngles = new Vector3(0 , 0 , m_CurrentRotation);

		// Offsets map (x, y) to (y, -x), and child positions get the same turn with z kept. This
		// keeps grid data and visuals aligned: (1,0) becomes (0,-1).
		for(int i = 0; i < m_ItemSpace.Count; i++){
			int temp = m_ItemSpace[i][0];
			m_ItemSpace[i][0] = m_ItemSpace[i][1];
			m_ItemSpace[i][1] = -temp;

			m_Pieces[i].transform.localPosition = new Vector3(m_Pieces[i].transform.localPosition.y , -m_Pieces[i].transform.localPosition.x , m_Pieces[i].transform.localPosition.z);

		}

		// A quarter turn swaps the width and height.
		float widthHold = m_Width;
		m_Width = m_Height;
		m_Height = widthHold;

		// The sprite's centre offset turns with the cells, so it stays over them.
		m_thisImage.transform.localPosition = new Vector3(m_thisImage.transform.localPosition.y , -m_thisImage.transform.localPosition.x , 0.0f);
		rotationIndex++;
		if(rotationIndex > 1){
			rotationIndex = 0;
		}
	}

	/// <summary>
	/// Mirror of RotateClockWise. Offsets map (x, y) to (-y, x), so (1,0) becomes (0,1), and the
	/// angle wraps to 0 at 360.
	/// </summary>
	public void RotateCounterClockWise(){
		InventoryScript.Instance.RemoveFromGrid(m_GridOccupy);
		m_GridOccupy.Clear();
		PuzzlePieceManager.Instance.m_PuzzleInMotion = this;
		m_CannotPlace = false;
		m_CurrentRotation += 90.0f;
		if(m_CurrentRotation >= 360.0f){
			m_CurrentRotation = 0.0f;
		}

		m_thisImage.transform.eulerAngles = new Vector3(0 , 0 , m_CurrentRotation);

		for(int i = 0; i < m_ItemSpace.Count; i++){
			int temp = m_ItemSpace[i][1];
			m_ItemSpace[i][1] = m_ItemSpace[i][0];
			m_ItemSpace[i][0] = -temp;

			m_Pieces[i].transform.localPosition = new Vector3(-m_Pieces[i].transform.localPosition.y , m_Pieces[i].transform.localPosition.x , m_Pieces[i].transform.localPosition.z);

		}

		float widthHold = m_Width;
		m_Width = m_Height;
		m_Height = widthHold;

		m_thisImage.transform.localPosition = new Vector3(-m_thisImage.transform.localPosition.y , m_thisImage.transform.localPosition.x , 0.0f);
		rotationIndex++;
		if(rotationIndex > 1){
			rotationIndex = 0;
		}
	}

	/// <summary>
	/// Hands the drag to InventoryScript and takes the piece off the manager's list while it moves.
	/// m_CannotPlace is cleared for the new attempt.
	/// </summary>
	public void DraggingThisObject(){
		InventoryScript.Instance.DragThisObject(this);
		PuzzlePieceManager.Instance.m_PuzzleInMotion = this;
		PuzzlePieceManager.Instance.RemoveFromList(this);
		m_CannotPlace = false;
	}

	/// <summary>
	/// Same as DraggingThisObject, except that InventoryScript's force-update drag call is used.
	/// </summary>
	public void DraggingAndRotate(){
		InventoryScript.Instance.DragThisObjectForceUpdate(this);
		PuzzlePieceManager.Instance.m_PuzzleInMotion = this;
		PuzzlePieceManager.Instance.RemoveFromList(this);
		m_CannotPlace = false;
	}

	/// <summary>
	/// Order matters: grid cells are freed while m_GridOccupy still holds them, and the list is
	/// cleared only afterwards. DestroyImmediate removes the object within this frame rather than
	/// at frame end.
	/// </summary>
	public void DestroyMe(){
		InventoryScript.Instance.RemoveFromGrid(m_GridOccupy);
		InventoryScript.Instance.RemoveFromInventory(this);
		PuzzlePieceManager.Instance.RemoveFromList(this);

		HelperGlobals.Instance.DestroyAllChildren(this.transform);
		m_GridOccupy.Clear();
		m_Pieces.Clear();
		// The Contains check lets puddle and dirt pieces, which Start never registered, pass
		// through safely.
		if(m_AllLootObjects.Contains(this)){
			m_AllLootObjects.Remove(this);
		}
		DestroyImmediate(this.gameObject);
	}

	/// <summary>
	/// True if any child cell reports m_isInTrigger, stopping at the first one found. Children
	/// without an ItemGrid, such as the item sprite, are skipped. A piece with no cells returns
	/// false.
	/// </summary>
	public bool IsConsumeSection(){
		bool result = false;

		foreach(Transform child in transform){
			ItemGrid thisPiece = child.gameObject.GetComponent<ItemGrid>();
			if(thisPiece != null){
				if(thisPiece.m_isInTrigger){
					result = true;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// The item sprite gets the value in all four channels, alpha included. Each cell gets
	/// m_StartColor scaled in all four channels. For example, 0.5 applied to white gives (0.5, 0.5,
	/// 0.5, 0.5).
	/// </summary>
	public void SetDarkness(float thisDarkness){
		m_thisImage.GetComponent<tk2dSprite>().color = new Color(thisDarkness , thisDarkness , thisDarkness , thisDarkness);
		for(int i = 0; i < m_Pieces.Count; i++){
			m_Pieces[i].GetComponent<tk2dSlicedSprite>().color = m_StartColor*thisDarkness;
		}
	}
}
