/*
 * Rebuilds the badge grid each time the window opens: old children are destroyed, then one
 * BadgeButton is created per Badge value except Not_Found. Unlocked badges get their sprite,
 * pixel-perfect size and hover tooltip; locked ones stay disabled. The scroll view is then reset
 * and the table repositioned.
 */
using UnityEngine;

public class PanelCollections : BaseWindow
{
	public GameObject  BadgeButton;
	
	private UIScrollView _scrollBadges;
	private UITable _gridBadges;

	public override void _OnAwake()
	{
		//Find...
		_scrollBadges = transform.Find(@"Panel_Badges").GetComponent<UIScrollView>();
		_gridBadges = _scrollBadges.transform.Find(@"Grid").GetComponent<UITable>();
		
		base._OnAwake();
	}
	
	// EVENT HANDLERS ////////////////////////////////////////////////////////
	public override void _OnOpen()
	{
		HelperGlobals.Instance.DestroyAllChildren(_gridBadges.transform);
		_PopulateBadges();
		
		//Execute...
		base._OnOpen();
	}

	private void _OnHoverBadge(string id)
	{
		// The tooltip has two lines, the badge id and then its description, each with its own
		// prefix, shown 25 units below the extra camera's world position.
		string content = string.Format(@"^cfdcf{0}" + '\n' + @"^cffff{1}", id, DataGlobals.Instance.GetBadgeDescription(Constants.GetBadgeEnum(id)));
		GuiGlobals.Instance.Show2DTooltip(content,
			(HelperGlobals.Instance.GetExtraCameraWorldPos() + new Vector3(0f, -25f, 0f)));
	}
	
	private void _OnHoverOutBadge(string id)
	{
		GuiGlobals.Instance.ForceHide2DTooltip();
	}
	
	// Populate the list
	private void _PopulateBadges()
	{
		GameObject buttonTemp;
		UISprite spriteTemp;
		string nameStr;
		foreach (Constants.Badge badge in System.Enum.GetValues(typeof(Constants.Badge)))
		{
			if (badge == Constants.Badge.Not_Found)
			{
				continue;
			}
			nameStr = badge.ToString();
			
			HelperGlobals.Instance.SendMessage(nameStr, Constants.DebugType.Message);
			
			// Sprite names equal the badge's enum name, so each unlocked badge needs a sprite of
			// that name.
			buttonTemp = NGUITools.AddChild(_gridBadges.gameObject, BadgeButton);
			spriteTemp = buttonTemp.transform.Find(@"Sprite").GetComponent<UISprite>();
			
			if (PlayerGlobals.Instance.IsBadgeUnlocked(badge))
			{
				spriteTemp.spriteName = nameStr;
				spriteTemp.MakePixelPerfect();
				
				// Add hover events
				buttonTemp.GetComponent<HoverScript>().SetHoverCallbacks(nameStr, _OnHoverBadge, _OnHoverOutBadge);
				buttonTemp.GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				buttonTemp.GetComponent<UIButton>().isEnabled = false;
			}
		}
		
		_scrollBadges.ResetPosition();
		_gridBadges.repositionNow = true;
	}
}
