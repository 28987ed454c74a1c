/*
 * Handles mouse input on one grid cell of a loot object, moving, rotating, placing, destroying or
 * stashing the parent LootObject found in Start. Dragging moves the parent to the cursor, and a
 * mouse-up seen in Update hands it to InventoryScript.ItemDropped. A release without a drag
 * rotates the object instead. The static isDragging lock is shared by all cells, while m_Selected
 * and m_Dragged are kept per cell. Start must run before any input arrives, because every handler
 * dereferences m_thisLootObject.
 */
using UnityEngine;

public class ItemGrid : MonoBehaviour
{
	/// <summary>
	/// Shared by every ItemGrid, so once any cell is dragging, OnDragStart on all other cells
	/// returns early until OnDragEnd clears it.
	/// </summary>
	static bool isDragging = false;
	
	public int m_xLocation = 0;
	public int m_yLocation = 0;

	public int m_State = 0;

	public int uiindex = 0;
	/// <summary>
	/// Set by UpdateLocation and cleared on mouse-up in Update, which is what triggers placement.
	/// </summary>
	private bool m_Selected = false;
	/// <summary>
	/// Set when the object is moved and cleared only by ObjectDeselected; it decides whether a
	/// release or RotateThis rotates in place or through the drag path.
	/// </summary>
	private bool m_Dragged = false;

	public LootObject m_thisLootObject;
	
	public bool m_isInTrigger = false;

	public GameObject m_FrozenImage;

	private void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		// Every handler uses this parent LootObject, so a cell without one throws on its first
		// event.
		m_thisLootObject = transform.parent.GetComponent<LootObject>();
	}
	
	public void SetAsOnGrid( bool b = true )
	{
	}

	void OnTriggerEnter(Collider other)
	{
		if( other.gameObject.tag == DataGlobals.Instance.GetUnityTagString(Constants.UnityTag.Fixture) )
		{
			// Only consumable or craft items in category "other" set the flag on entering a
			// fixture, but OnTriggerExit clears it for any "other" item.
			if( m_thisLootObject.m_ThisPiece.category == "other" )
			{
				if( (m_thisLootObject.m_ThisPiece.secondary_category == "consumable") || (m_thisLootObject.m_ThisPiece.secondary_category == "craft") ) 
				{
					m_isInTrigger = true;
				}
			}
		}
	}

	private bool IsSelectable()
	{
		if( !m_thisLootObject.m_Selectable )
		{
			return false;
		}
	
		if( m_thisLootObject.IsFrozen() )
		{
			return false;
		}
	
		return true;
	}

	void OnTriggerExit(Collider other)
	{
		if( other.gameObject.tag == DataGlobals.Instance.GetUnityTagString(Constants.UnityTag.Fixture) )
		{
			if( m_thisLootObject.m_ThisPiece.category == "other" )
			{
				m_isInTrigger = false;
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		uiindex = transform.GetSiblingIndex();

		// Both selection flags are cleared before the drop so the object stops following the
		// cursor.
		if( m_Selected && Input.GetMouseButtonUp(0) )
		{
			m_Selected = false;
			m_thisLootObject.m_Selected = false;
			TryPlacingObject();
			
			m_thisLootObject.UpdateAllPieces();
		}
	}

	void OnDragStart()
	{
		if( !IsSelectable() )
		{
			return;
		}

		if( isDragging )
			return;

		// In NGUI, touch ID -1 is the left mouse button, so only a left drag selects, and only
		// when nothing is selected yet.
		if( UICamera.currentTouchID == -1 )
		{
			if( InventoryScript.Instance.m_SelectedObject == null )
			{
				ObjectSelected();
			}
		}
	}

	void OnDrag( Vector2 delta )
	{
		if( !IsSelectable() )
		{
			return;
		}
		
	
		// Set even when this loot object is not the selected one, so that case also blocks other
		// cells from starting a drag.
		isDragging = true;
		if( InventoryScript.Instance.m_SelectedObject == m_thisLootObject )
		{
			UpdateLocation();
		}

	}

	void OnDragEnd()
	{
		// Cleared before the selectable check so that a frozen object still releases the shared
		// lock.
		isDragging = false;

		if( !IsSelectable() )
		{
			return;
		}
	}

	void OnPress (bool isPressed)
	{
		if( !IsSelectable() )
		{
			return;
		}		

		if( isPressed )
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.TING, 1);
			
			// Pressing a dirt object destroys it, with a dust effect that is removed after 2
			// seconds, and returns before the stash logic runs.
			if (m_thisLootObject.m_IsDirt)
			{
				if (m_thisLootObject != null)
				{
					ParticleSystem dustParticle = BattleObjectManager.Instance.m_Particles["DustDestroy"];
					if( dustParticle != null )
					{
						ParticleSystem particleClone = (ParticleSystem)Instantiate(dustParticle, m_thisLootObject.transform.position, Quaternion.identity);
	    				Destroy(particleClone.gameObject, 2);
	    			}
				}
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SMASH, 0);
				m_thisLootObject.DestroyMe();
				return;
			}

			// Each press spends one send-back charge and stashes the object, and at 0 nothing
			// happens.
			if( InventoryScript.Instance.m_SendBackToBag > 0)
			{
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.WARP, 0);
				InventoryScript.Instance.m_SendBackToBag--;
				InventoryScript.Instance.AddToStash(m_thisLootObject);
			}
		}
		else if( !isPressed )
		{
			if( m_Dragged == false )
			{
				if( InventoryScript.Instance.m_SelectedObject == null )
				{
					// Touch ID -2 is the right button, so a right click on an unselected item
					// gives RotateMe(true), which is counter-clockwise, and a left click rotates
					// clockwise.
					if( UICamera.currentTouchID == -2 )
					{
						RotateMe( true );
					}
					else
					{
						RotateMe( false );
					}

					ObjectDeselected();
				}
				else if( InventoryScript.Instance.m_SelectedObject == m_thisLootObject )
				{
					if( UICamera.currentTouchID == -2 )
					{
						DragAndRotateMe( false );
					}
					else
					{
						ObjectDeselected();			
					}
				}
			}
			else
			{
				// After a drag, a right release rotates clockwise through the drag path, and any
				// other release just clears m_Dragged.
				if( UICamera.currentTouchID == -2 )
				{
					DragAndRotateMe( false );
				}
				else
				{
					ObjectDeselected();	
				}
			}

			

		}
	}
	
	public void RotateThis( bool ccwise )
	{
		if( m_Dragged == true )
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.TING, 1);
			DragAndRotateMe( ccwise );
		}
		else
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.TING, 1);
			RotateMe( ccwise );
		}
	}

	public void UpdateLocation()
	{
		if( transform.parent )
		{
			// The cursor is projected at the near clip plane, and z is then forced to -10.
			Vector3 pos = InventoryScript.Instance.m_UICamera.ScreenToWorldPoint( new Vector3( Input.mousePosition.x, Input.mousePosition.y, InventoryScript.Instance.m_UICamera.nearClipPlane) );
			transform.parent.position = new Vector3( pos.x, pos.y, -10f );
			m_Selected = true;
			m_thisLootObject.m_Selected = true;
			m_Dragged = true;

			m_thisLootObject.DraggingThisObject();
			m_thisLootObject.UpdateAllPieces();
		}
	}

	public void TryPlacingObject()
	{
		InventoryScript.Instance.ItemDropped(transform.parent.GetComponent<LootObject>());
		m_thisLootObject.UpdateAllPieces();
	}

	public void ObjectSelected()
	{
		InventoryScript.Instance.SetSelectedObject(transform.parent.GetComponent<LootObject>());
		m_thisLootObject.UpdateAllPieces();
	}

	public void ObjectDeselected()
	{
		m_Dragged = false;

	}

	public void RotateMe( bool ccwise )
	{
		// While dragged, the rotation is skipped here, but the pieces are still refreshed.
		if( m_Dragged == false )
		{
			if( ccwise)
			{
				m_thisLootObject.RotateCounterClockWise();
			}
			else
			{
				m_thisLootObject.RotateClockWise();
			}
		}
		
		m_thisLootObject.UpdateAllPieces();
	}

	public void DragAndRotateMe( bool ccwise )
	{
		if( ccwise )
		{
			m_thisLootObject.RotateCounterClockWise();
		}
		else
		{
			m_thisLootObject.RotateClockWise();
		}
		// Drag state is recomputed after rotating, since the shape has changed.
		InventoryScript.Instance.DragThisObjectForceUpdate( m_thisLootObject );
		
		m_thisLootObject.UpdateAllPieces();
	}
	
	public void SetConsumeFlag()
	{
	}
	
	public void ResetConsumeFlag()
	{
	}

	public void SetAsFrozen()
	{
		m_FrozenImage.SetActive(true);
	}
}
