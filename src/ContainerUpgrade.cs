/*
 * Shows the upgrade window for one shelf fixture. SetSender hands over the shelf. Opening the
 * window fills in the name, sprite, level, cost and a checklist of the fixture's effects and
 * upgrades, and the OK button spends gold to raise the shelf's level. _shelf is the shared state
 * that every refresh reads, so it must be set before _OnOpen, and it is cleared on close. The cost
 * display and the purchase both index the upgrade list by the shelf level minus one, so they price
 * the same step.
 */
using UnityEngine;

internal class ContainerUpgrade : BaseWindow
{
	public GameObject ToggleItem;

	/// <summary>
	/// Set by SetSender and reset to null by _OnClose; while it is null, _UpdateInformation logs an
	/// error and fills nothing in.
	/// </summary>
	private ShelfObject _shelf;
	private tk2dSprite _graphic;

	private UIScrollView _scrollView;
	private UIGrid _grid;
	private UILabel _name;


	private UILabel _level;
	private UILabel _cost;
	private UILabel _okLabel;
	private UIButton _okButton;


	//-----------------------------------------------
	// System Functions
	//-----------------------------------------------
	public override void _OnAwake()
	{
		_name = transform.Find("Name").GetComponent<UILabel>();

		_level = transform.Find("Level/Label").GetComponent<UILabel>();

		_graphic = transform.Find("Item/Graphic").GetComponent<tk2dSprite>();

		_scrollView = transform.Find("Panel_UpgradeScrollview").GetComponent<UIScrollView>();
		_grid = _scrollView.transform.Find("Grid").GetComponent<UIGrid>();



		_okButton = transform.Find("OkButton").GetComponent<UIButton>();
		_cost = _okButton.transform.Find("Cost").GetComponent<UILabel>();
		_okLabel = _okButton.transform.Find("Label").GetComponent<UILabel>();


		// The click handler is registered once, at wake, and later opens of the window reuse it.
		EventDelegate.Add(_okButton.onClick, _OnAcceptUpgradeClick);

		base._OnAwake();
	}

	public override void _OnStart()
	{
		base._OnStart();
	}

	public override void _OnOpen()
	{
		_UpdateInformation();

		GuiGlobals.Instance.ShowBuildOverlap(false);

		base._OnOpen();
	}

	protected void _UpdateInformation()
	{
		if (_shelf == null)
		{
			HelperGlobals.Instance.SendMessage("[ContainerUpgrade] Fixture not found.", Constants.DebugType.Error);
			return;
		}

		string id = _shelf.GetNonUniqueId();
		FixtureData fData = DataGlobals.Instance.GetFixtureById(id);

		_name.text = fData.name;
		// The sprite must be switched before GetBounds below, or the offset would be measured on
		// the previous fixture's sprite.
		_graphic.spriteId = _graphic.GetSpriteIdByName(fData.sprite);

		_UpdateLevelAndCost();


		Bounds b = _graphic.GetBounds();
		// Moves the sprite by minus half its bounds size on x and y and keeps its depth, so each
		// fixture image is placed according to its own size.
		_graphic.transform.localPosition = new Vector3(-b.extents.x, -b.extents.y, _graphic.transform.localPosition.z);
		_graphic.gameObject.SetActive(true);

		_PopulateGrid(fData);
	}

	private void _UpdateLevelAndCost()
	{
		// The shown level and the upgrade index are both the shelf level minus one: a shelf at
		// level 1 shows "Lv 0" and prices upgrade entry 0.
		int level = (_shelf.GetLevel() - 1);
		_level.text = string.Format("Lv {0}", level);

		if (_shelf.CanStillLevelUp() == false)
		{
			_okLabel.text = "Max Upgrade Reached";
			_cost.text = string.Format("Cost: --");
			_okButton.enabled = false;
		}
		else
		{
			FixtureData fData = DataGlobals.Instance.GetFixtureById(_shelf.GetNonUniqueId());


			SkillData sData = DataGlobals.Instance.GetSkillData((string)fData.GetUpgrades()[level]);
			_okLabel.text = "Upgrade to Next Level";

			int updatedCost = PlayerGlobals.Instance.GetUpdatedFixtureUpgradeCost(sData.GetCost());
			_cost.text = string.Format("Cost: {0}", updatedCost);
			_okButton.enabled = true;
		}
	}

	//-----------------------------------------------
	// Event Functions
	//-----------------------------------------------
	protected void _OnAcceptUpgradeClick()
	{
		FixtureData fData = DataGlobals.Instance.GetFixtureById(_shelf.GetNonUniqueId());
		// Uses the same index as _UpdateLevelAndCost, so the price charged matches the price on
		// the button.
		SkillData sData = DataGlobals.Instance.GetSkillData((string)fData.GetUpgrades()[_shelf.GetLevel() - 1]);

		int updatedCost = PlayerGlobals.Instance.GetUpdatedFixtureUpgradeCost(sData.GetCost());
		// The level rises and the window refreshes only when SubtractGold returns true; otherwise
		// a message is shown and nothing else changes.
		if (PlayerGlobals.Instance.SubtractGold(updatedCost))
		{
			_shelf.IncreaseLevel();
			_UpdateInformation();



			// The achievement and the debug message fire only when Unlock returns true.
			if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.Upgrade_Table))
			{
				HelperGlobals.Instance.SetSteamAchievement(Constants.UnlockId.Upgrade_Table);
				HelperGlobals.Instance.SendMessage(Constants.UnlockId.Upgrade_Table.ToString(), Constants.DebugType.Message);
			}
		}
		else
		{
			GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(", true);
		}
	}

	private void _PopulateGrid(FixtureData fixture)
	{
		// Clears the previous rows so that reopening the window or upgrading does not stack
		// duplicate entries.
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		GameObject newGO;
		HoverScript hoverScript;

		foreach (string effect in fixture.GetEffects())
		{
			newGO = NGUITools.AddChild(_grid.gameObject, ToggleItem);
			newGO.transform.Find("Label").GetComponent<UILabel>().text = DataGlobals.Instance.GetSkillNameFromId(effect);
			// Base effects are always shown as ticked.
			newGO.transform.Find("Box").GetComponent<UIToggle>().value = true;


			hoverScript = newGO.transform.Find("BG").GetComponent<HoverScript>();
			hoverScript.SetHoverCallbacks(effect, _OnHoverUpgrade, _OnHoverOutUpgrade);
		}

		int level = 1;
		foreach (string upgrade in fixture.GetUpgrades())
		{
			newGO = NGUITools.AddChild(_grid.gameObject, ToggleItem);
			newGO.transform.Find("Label").GetComponent<UILabel>().text = DataGlobals.Instance.GetSkillNameFromId(upgrade);

			// Upgrade rows are numbered from 1, and a row is ticked only when the shelf level is
			// above its number: at shelf level 3, rows 1 and 2 are ticked and later rows are not,
			// which matches the "Lv 2" label.
			if (_shelf.GetLevel() <= level)
			{
				newGO.transform.Find("Box").GetComponent<UIToggle>().value = false;
			}
			else
			{
				newGO.transform.Find("Box").GetComponent<UIToggle>().value = true;
			}

			hoverScript = newGO.transform.Find("BG").GetComponent<HoverScript>();
			hoverScript.SetHoverCallbacks(upgrade, _OnHoverUpgrade, _OnHoverOutUpgrade);


			level++;
		}

		// Makes the grid lay out the rows that were just added.
		_grid.repositionNow = true;
	}


	private void _OnHoverUpgrade(string id)
	{
		SkillData data = DataGlobals.Instance.GetSkillData(id);
		GuiGlobals.Instance.Force2DTooltipAlpha(data.desc, HelperGlobals.Instance.GetExtraCameraWorldPos());
	}

	private void _OnHoverOutUpgrade(string id)
	{
		GuiGlobals.Instance.ForceHide2DTooltip();
	}

	public void SetSender(ShelfObject sender)
	{
		_shelf = sender;
	}

	public override void _OnClose()
	{
		_graphic.gameObject.SetActive(false);
		// Dropping the shelf means the next opener has to call SetSender again.
		_shelf = null;
		base._OnClose();
	}
}
