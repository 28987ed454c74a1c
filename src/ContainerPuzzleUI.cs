/*
 * Runs the in-battle window and the end-of-dungeon reward screens that follow it. While a fight
 * runs, it shows the health bars, a battle timeline slider and a belt of carried items the player
 * can click to use. When the fight ends, ShowRewards or ShowRewardsEscape builds the summary text
 * through _SetText. On a win, ShowRewards shows treasure chests; opening one rolls a prize in
 * _OnFinishTreasureTween and spawns bouncing item graphics that Update moves each frame, then
 * switches to the rewards pane. Closing applies dungeon unlocks (kept in _win and _didEscape),
 * resets the chests and the current dungeon, and starts a fallback return to the world map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ContainerPuzzleUI : BaseWindow
{
	// Graphics
	public GameObject BeltGraphic;
	/// <summary>
	/// Prefab spawned under an opened chest for each item won; it needs a tk2dSprite, a
	/// ShelfItemObject and a "Trail" child.
	/// </summary>
	public GameObject ItemGraphic;
	/// <summary>
	/// Prefab spawned under an opened chest for non-item prizes such as gold, fixtures or recipes;
	/// it needs a UISprite.
	/// </summary>
	public GameObject UIGraphic;

	// Private
	protected UISlider _healthBar;
	protected UISlider _healthLost;

    /// <summary>
    /// The pending HealthLostAdjustments enumerator, kept so a newer UpdateHealth call can stop it;
    /// the coroutine sets it back to null when it finishes.
    /// </summary>
    private IEnumerator healthLostCoroutine = null;

	private GameObject _paneRewards;
	private UILabel _title;
	private UILabel _text;
	private UIButton _rewardBack;
	private UILabel _lblHP;

	private GameObject _paneInfo;
	private GameObject _panePet;
	private GameObject _paneTutorial;
	private UILabel _infoText;
	
	private UITable _grid;
	private UITable _buffGrid;
	private List<UIButton> _beltItems;
	private List<UIButton> _buffItems;

	private tk2dSprite _armorSprite;
	private tk2dSprite _weaponSprite;

	private UIButton _exitTutorial;

	private UILabel _lblTutorial;
	private UISprite _spriteTutorial;

	/// <summary>
	/// Set by _SetText from its arguments and read by _OnClose, which applies dungeon unlocks only
	/// when _win is true and _didEscape is false; both are reset at the end of _OnClose.
	/// </summary>
	private bool _win;
	private bool _didEscape;
	/// <summary>
	/// Scratch table for counting repeated ids. _SetText and _OnFinishTreasureTween clear it and
	/// reuse it to turn lists into "xN name" lines.
	/// </summary>
	private Dictionary<string,int> _tempDict;

	private UILabel _lblBuff;

	/// <summary>
	/// First special drop of the current dungeon, or null. When set, only the first chest is shown
	/// and opening it grants this item once, using the tutorial-complete flag as the marker.
	/// </summary>
	private string _specialRewardId;
	
	private GameObject _paneTreasure;
	private UIButton _treasureButton;
	private UIButton _treasureButton2;
	private UIButton _treasureButton3;
	private UISprite _treasureSprite;
	private UISprite _treasureSprite2;
	private UISprite _treasureSprite3;

	/// <summary>
	/// Drops spawned by the last chest opening; Update animates each one's graphic. The list is
	/// cleared before every opening and on close.
	/// </summary>
	private List<DropObject> _itemScripts;
	
	/// <summary>
	/// Battle timeline progress, refreshed every frame in Update and reset to 0 in _OnOpen.
	/// </summary>
	private UISlider _slider;

	private UIButton _tameButton;
	private UILabel _tameDesc;

	/// <summary>
	/// Handle of the running _SecondChance coroutine; while it is non-null, _OnClose starts no
	/// other one. OnDisable clears it.
	/// </summary>
	private Coroutine secondChance;
	
	//============================
	// Singleton Methods
	//============================
	public override void _OnAwake()
	{
		// Created here in _OnAwake rather than in _OnStart so that Update and
		// _OnFinishTreasureTween never see null collections.
		_tempDict = new Dictionary<string, int>();
		_itemScripts = new List<DropObject>();

		_tameButton = transform.Find("TameButton").GetComponent<UIButton>();
		_tameDesc = _tameButton.transform.Find("Desc").GetComponent<UILabel>();

		EventDelegate.Add(_tameButton.onClick, _OnTameClick);

		base._OnAwake();
	}

	public override void _OnStart()
	{	
		// The base class runs first. The lookups below use fixed child paths, so if a child is
		// renamed Transform.Find returns null and the following GetComponent call throws.
		base._OnStart();

		_healthBar = transform.Find("Panel/HealthBar").GetComponent<UISlider>();
		_healthLost = transform.Find("Panel/HealthLost").GetComponent<UISlider>();
		_slider = transform.Find("Panel/Slider").GetComponent<UISlider>();
		_lblHP = _healthBar.transform.Find("Label").GetComponent<UILabel>();
		
		_paneRewards = transform.Find("Panel/PaneRewards").gameObject;
		_title = _paneRewards.transform.Find("Title").GetComponent<UILabel>();
		_text = _paneRewards.transform.Find("Panel_PuzzleRewardsScrollview/Label").GetComponent<UILabel>();
		_rewardBack = _paneRewards.transform.Find("BackButton").GetComponent<UIButton>();

		// The rewards pane's back button closes the window through _OnClose, which is where
		// unlocks and cleanup take place.
		EventDelegate.Add(_rewardBack.onClick, _OnClose);

		_paneTreasure = transform.Find("Panel/PaneTreasure").gameObject;
		_treasureButton = _paneTreasure.transform.Find("ChestButton").GetComponent<UIButton>();
		_treasureButton2 = _paneTreasure.transform.Find("ChestButton2").GetComponent<UIButton>();
		_treasureButton3 = _paneTreasure.transform.Find("ChestButton3").GetComponent<UIButton>();
		_treasureSprite = _treasureButton.GetComponent<UISprite>();
		_treasureSprite2 = _treasureButton2.GetComponent<UISprite>();
		_treasureSprite3 = _treasureButton3.GetComponent<UISprite>();

		// Each chest has its own handler so the matching sprite can be passed to
		// _OnFinishTreasureTween.
		EventDelegate.Add(_treasureButton.onClick, _CallAnimateTreasure);
		EventDelegate.Add(_treasureButton2.onClick, _CallAnimateTreasure2);
		EventDelegate.Add(_treasureButton3.onClick, _CallAnimateTreasure3);

		_paneInfo = transform.Find("Panel/PaneInfo").gameObject;
		_infoText = _paneInfo.transform.Find("Accents/Info").GetComponent<UILabel>();
		_grid = _paneInfo.transform.Find("Grid").GetComponent<UITable>();
		_buffGrid = _paneInfo.transform.Find("Accents/BG_BotRight/Grid").GetComponent<UITable>();
		_beltItems = new List<UIButton>();
		_buffItems = new List<UIButton>();
		_armorSprite = _buffGrid.transform.Find("Armor/Sprite").GetComponent<tk2dSprite>();
		_weaponSprite = _buffGrid.transform.Find("Weapon/Sprite").GetComponent<tk2dSprite>();
		_panePet = _paneInfo.transform.Find("Accents/BG_BotLeft").gameObject;
		_paneTutorial = transform.Find("Panel/PaneTutorial").gameObject;
		_exitTutorial = _paneTutorial.transform.Find("BackButton").GetComponent<UIButton>();

		EventDelegate.Add(_exitTutorial.onClick, OnTutorialClose);

		_lblTutorial = _paneTutorial.transform.Find("Label").GetComponent<UILabel>();
		_spriteTutorial = _paneTutorial.transform.Find("Sprite").GetComponent<UISprite>();
		
		_lblBuff = _paneInfo.transform.Find("Accents/BG_TopLeft/Buff").GetComponent<UILabel>();
	}

	private void Update()
	{
		// Simple physics for the prize graphics. Each frame, gravity takes 6 * deltaTime from
		// yVelocity, which is 0.1 per frame at 60 fps, so a drop starting at 2 keeps rising for
		// about 20 frames.
		if (_itemScripts != null && _itemScripts.Count > 0)
		{
			foreach (DropObject script in _itemScripts)
			{
				if (script != null)
				{
					float time = Time.time - script.startTime;
					script.yVelocity -= Time.deltaTime * 6;

					float yy = script.graphic.transform.localPosition.y + script.yVelocity;

					// The floor is y = -20. If the drop falls faster than 0.2 per frame it
					// bounces: for example, a yVelocity of -1.5 becomes 0.9 and xVelocity keeps 60
					// percent. A slower drop settles at -20 and stops moving.
					if (yy < -20f)
					{
						if (script.yVelocity < -0.2f)
						{
							script.yVelocity *= -0.6f;
							script.xVelocity *= 0.6f;
						}
						else
						{
							yy = -20f;
							script.yVelocity = 0;
							script.xVelocity = 0;
						}
					}

					// Move x position
					float xx = script.graphic.transform.localPosition.x + script.xVelocity * time;

					if (xx > 85f)
					{
						xx = 85f;
						script.xVelocity *= -1f;
					}
					else if (xx < -85f)
					{
						xx = -85f;
						script.xVelocity *= -1f;
					}

					script.graphic.transform.localPosition = new Vector3(xx, yy, 0);
				}
			}
		}

		if (_slider != null)
		{
			// Polled every frame and not event-driven, so BattleManager.Instance must exist while
			// this window is active.
			_slider.value = BattleManager.Instance.GetPercentBattleTimeline();
		}
	}

	#region Output

	private void _OnTameClick()
	{
		// The tame button only plays a sound here; the window itself does nothing else on this
		// click.
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CHATTER_MED);
	}

	/// <summary>
	/// Called from _OnOpen after the belt grid's old children are destroyed, so the belt is rebuilt
	/// fresh on every open.
	/// </summary>
	protected void _Initialize()
	{
		_InitializeBag();
		_InitializeBuffs();
		
		// If no pets, hide the pane
		if (PlayerGlobals.Instance.GetActivePets().Count <= 0)
		{
			_panePet.SetActive(false);
		}
		else
		{
			_panePet.SetActive(true);
		}

		// The current health is clamped to [0, max] for display. For example, a health of -3 with
		// a max of 50 shows "0/50".
		_lblHP.text = string.Format("{0}/{1}", Mathf.Clamp(HeroScript.Instance.GetCurrentIntHealth(), 0, PlayerGlobals.Instance.GetCharacterHP()), PlayerGlobals.Instance.GetCharacterHP());
		
		string currentDungeon = PlayerGlobals.Instance.GetCurrentDungeonId();

		// With no current dungeon id, chest visibility and _specialRewardId keep whatever values
		// they already had.
		if (currentDungeon != null)
		{
			DungeonData dungeon = DataGlobals.Instance.GetDungeonDataById(currentDungeon);

			// A dungeon with special drops shows a single chest and uses only special_drops[0].
			if(dungeon.special_drops.Count > 0)
			{
				_treasureButton2.gameObject.SetActive(false);
				_treasureButton3.gameObject.SetActive(false);
				_specialRewardId = dungeon.special_drops[0];
			}
			else
			{
				_treasureButton2.gameObject.SetActive(true);
				_treasureButton3.gameObject.SetActive(true);
				_specialRewardId = null;
			}
		}
	}

	protected void _InitializeBag()
	{
		int count = 0;

		foreach(string i in PlayerGlobals.Instance.GetItemsBrought())
		{
			GameObject obj = NGUITools.AddChild(_grid.gameObject, BeltGraphic);
			// The button is named with the item id, because _OnBeltItemClicked reads the id back
			// from gameObject.name.
			obj.name = i;

			tk2dSprite sties = obj.transform.Find("Sprite").GetComponent<tk2dSprite>();
			sties.SetSprite(DataGlobals.Instance.GetEquipmentById(i).sprite);

			UIButton button = obj.transform.GetComponent<UIButton>();
			// NGUI resolves the handler by method name, which is why _OnBeltItemClicked is public.
			// The button is passed as the single parameter so the handler knows which entry was
			// clicked.
			EventDelegate onClick = new EventDelegate(this, "_OnBeltItemClicked");
			onClick.parameters[0] = new EventDelegate.Parameter(button);
			EventDelegate.Add(button.onClick, onClick);

			// The counter is checked after the button is already added. After the ninth item,
			// count becomes 9, which is greater than 8, so the belt shows at most nine items.
			if (++count > 8)
			{
				break;
			}
		}

		// Makes the UITable lay its children out again; it is also set after a belt item is
		// removed.
		_grid.repositionNow = true;
	}

	protected void _InitializeBuffs()
	{
		// A null dungeon item shows the fixed "no buffs" message. Otherwise the text comes from
		// the consume power that the item's consume_type refers to.
		string currentItemId = PlayerGlobals.Instance.GetDungeonItem();

		if(currentItemId == null)
		{
			_lblBuff.text = "There are no active buffs at this time";
		}
		else
		{
			EquipmentData eData = DataGlobals.Instance.GetEquipmentById(currentItemId);
			ConsumePower cPower = DataGlobals.Instance.GetConsumePowerById(eData.consume_type);
			_lblBuff.text = string.Format("[cc99ff]Active Buff Effect[-]\n{0}", cPower.desc);
		}
	}

	public void ShowCurrentDungeonTutorial()
	{
		string worldTutorial = PlayerGlobals.Instance.GetCurrentDungeonId();
		_lblTutorial.text = DataGlobals.Instance.GetDungeonDataById(worldTutorial).desc;
		// The tutorial sprite is named by the current dungeon effect, and OnTutorialClose marks
		// that same effect key as complete.
		_spriteTutorial.spriteName = PlayerGlobals.Instance.GetCurrentDungeonEffect();

		_paneTutorial.SetActive(true);
	}

	public void OnTutorialClose()
	{
		// Completion is recorded under the dungeon effect, not under the dungeon id. ShowRewards
		// records the dungeon id separately.
		PlayerGlobals.Instance.CompleteTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect());
		_lblTutorial.text = string.Empty;
		_paneTutorial.SetActive(false);
	}

	public void _OnBeltItemClicked(UIButton script)
	{
		// After a loss, clicks only play an error sound and the item is kept.
		if (BattleManager.Instance.DidYouLose())
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.ERROR_SHORT);
			return;
		}

		string id = script.gameObject.name;
		EquipmentData eData = DataGlobals.Instance.GetEquipmentById(id);
		ConsumePower powerData = DataGlobals.Instance.GetConsumePowerById(eData.consume_type);

		// Each augment entry is applied on its own. Attack and Defense add a buff and record the
		// use; Tame only plays a sound; Health and any other type pass the negated value to
		// ChangeHealth and record the use.
		foreach (KeyValuePair<Constants.ConsumeType, int> kvp in powerData.GetAugmentTable())
		{
			switch (kvp.Key)
			{
				case Constants.ConsumeType.Attack:
				case Constants.ConsumeType.Defense:
					InventoryScript.Instance.AddBuff(id);
					InventoryScript.Instance.AddItemUsed(id);
					GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.POWERUP);
					break;
				case Constants.ConsumeType.Tame:
					GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CHATTER2);
					break;
				case Constants.ConsumeType.Health:
				default:
					HeroScript.Instance.ChangeHealth(-kvp.Value);
					InventoryScript.Instance.AddItemUsed(id);
					break;
			}
		}

		// Remove its usage from the persistent store, and not just in dungeon
		PlayerGlobals.Instance.UseItemBrought(id);

		// The button is destroyed and the grid is laid out again, so the remaining items close the
		// gap.
		Destroy(script.gameObject);
        
		_grid.repositionNow = true;
	}

	public void _OnBuffItemClicked(UIButton script)
	{
	}

	public void UpdateHealth(float hp, bool playSound)
	{
		// Skipped while the window is inactive, because Unity cannot start a coroutine on an
		// inactive object.
		if (gameObject.activeSelf == false)
		{
			return;
		}

		_healthBar.value = hp;

        // Only one catch-up runs at a time. A new hit cancels the earlier delayed tween, so
        // _healthLost always heads for the latest value.
        if (healthLostCoroutine != null)
        {
            // Cancel the previous one
            StopCoroutine(healthLostCoroutine);
        }

        // Start a new one
        healthLostCoroutine = HealthLostAdjustments(hp);
        StartCoroutine(healthLostCoroutine);

        // This uses float health, so the result is a fraction. For example, 9 of 50 is 0.18, which
        // plays the low-health alarm as long as health is above 0 and playSound is set.
        float hpPercentage = HeroScript.Instance.GetCurrentFloatHealth() / PlayerGlobals.Instance.GetCharacterHP();

		if(hpPercentage < 0.2f && HeroScript.Instance.GetCurrentIntHealth() > 0)
		{
			if (playSound == true)
			{
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.ERROR_LONG, 1);
			}
		}
	}

    private IEnumerator HealthLostAdjustments(float hp)
    {
        // The label updates at once, with GetMaxHealth as the denominator; the lost bar waits 1
        // second before it starts to catch up.
        _lblHP.text = string.Format("{0}/{1}", Mathf.Clamp(HeroScript.Instance.GetCurrentIntHealth(), 0, PlayerGlobals.Instance.GetCharacterHP()), Mathf.RoundToInt(HeroScript.Instance.GetMaxHealth()));
        yield return new WaitForSeconds(1);
        // iTween calls TweenHealthValue by name on each step, moving the lost bar from where it is
        // now to hp over 0.2 seconds.
        iTween.ValueTo(gameObject, iTween.Hash("from", _healthLost.value, "to", hp, "time", 0.2f, "onupdate", "TweenHealthValue"));

        // Waits slightly longer than the tween before clearing the field, so UpdateHealth only
        // sees null once the tween is done.
        yield return new WaitForSeconds(0.25f);
        healthLostCoroutine = null;
        yield break;
    }

	/// <summary>
	/// Public because iTween invokes it by name through the "onupdate" key.
	/// </summary>
	public void TweenHealthValue(float value)
	{
		_healthLost.value = value;
	}

    public void ShowRewards(List<string> obtained, List<string> warped, int gold, List<string> used, bool didWin = true)
    {
        // Runs before _SetText on both the win and the loss path.
        PlayerGlobals.Instance.CompleteDungeonItemUse();

        // _SetText receives no escape flag here, so _didEscape becomes false and a win through
        // this path can apply unlocks on close.
        _SetText(obtained, warped, gold, used, didWin);

        if (didWin == true)
        {
            // Mark this dungeon tutorial as complete
            string worldTutorial = PlayerGlobals.Instance.GetCurrentDungeonId();

            if (PlayerGlobals.Instance.CompleteTutorial(worldTutorial) == true)
            {
            }

            // Add the obtained items to the droppable items
            if (obtained != null)
            {
                // Both the obtained and the warped lists are passed to AddDroppableItem one id at
                // a time; a null list is skipped.
                foreach (string item in obtained)
                {
                    PlayerGlobals.Instance.AddDroppableItem(item);
                }
			}

            if (warped != null)
            {
                foreach (string item in warped)
                {
                    PlayerGlobals.Instance.AddDroppableItem(item);
                }
            }

			// A win shows the chests first; the rewards pane appears only after a chest is opened,
			// through _FinishTreasure and _ShowItemsObtained. A loss goes straight to the rewards
			// pane.
			_paneTreasure.SetActive(true);
		}
        else
        {
            _paneRewards.SetActive(true);
        }
    }
    
	public void ShowRewardsEscape(List<string> obtained, List<string> warped, int gold, List<string> used, bool didWin, bool didEscape)
	{
        // _SetText sets _didEscape again from the same argument.
        _didEscape = didEscape;
		PlayerGlobals.Instance.CompleteDungeonItemUse();
		_SetText(obtained, warped, gold, used, didWin, didEscape);

		if (didWin)
		{
			// Mark this dungeon tutorial as complete
			string worldTutorial = PlayerGlobals.Instance.GetCurrentDungeonId();

			if (PlayerGlobals.Instance.CompleteTutorial(worldTutorial))
			{
			}

			// Add the obtained items to the droppable items
			if (obtained != null)
			{
				foreach (string item in obtained)
				{
					PlayerGlobals.Instance.AddDroppableItem(item);
				}
			}

			if (warped != null)
			{
				foreach (string item in warped)
				{
					PlayerGlobals.Instance.AddDroppableItem(item);
				}
			}
            
			// Unlike ShowRewards, a win here skips the chests and shows the rewards pane at once.
			// On a loss, this method activates no pane.
			_paneRewards.SetActive(true);
		}
	}
	private void _CallAnimateTreasure()
	{
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE);
		// Grows the chosen chest to 3.5 over 0.75 seconds, then NGUI calls _OnFinishTreasureTween
		// by name with that chest's sprite. All chests are disabled at once, so only one can be
		// opened.
		TweenScale animation = TweenScale.Begin(_treasureSprite.gameObject, 0.75f, new Vector3(3.5f, 3.5f, 3.5f));
		EventDelegate eventDelegate = new EventDelegate(this, "_OnFinishTreasureTween");
		eventDelegate.parameters[0].value = _treasureSprite;
		animation.onFinished.Add(eventDelegate);
		_DisableAllTreasures();
	}
	private void _CallAnimateTreasure2()
	{
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE);
		TweenScale animation = TweenScale.Begin(_treasureSprite2.gameObject, 0.75f, new Vector3(3.5f, 3.5f, 3.5f));
		EventDelegate eventDelegate = new EventDelegate(this, "_OnFinishTreasureTween");
		eventDelegate.parameters[0].value = _treasureSprite2;
		animation.onFinished.Add(eventDelegate);
		_DisableAllTreasures();
	}
	private void _CallAnimateTreasure3()
	{
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE);
		TweenScale animation = TweenScale.Begin(_treasureSprite3.gameObject, 0.75f, new Vector3(3.5f, 3.5f, 3.5f));
		EventDelegate eventDelegate = new EventDelegate(this, "_OnFinishTreasureTween");
		eventDelegate.parameters[0].value = _treasureSprite3;
		animation.onFinished.Add(eventDelegate);
		_DisableAllTreasures();
	}

	/// <summary>
	/// Passing true disables the chests and passing false enables them; _OnOpen passes false to
	/// re-arm them.
	/// </summary>
	private void _DisableAllTreasures(bool b = true){
		_treasureButton.isEnabled = !b;
		_treasureButton3.isEnabled = !b;
		_treasureButton2.isEnabled = !b;
	}

	private void _OnFinishTreasureTween(UISprite treasureSprite)
	{
		// Swaps the chest to its open sprite; _ResetTreasureChest puts back "trunk_00" on close.
		treasureSprite.spriteName = "trunk_01";
		// What is in the treasure?!

		DungeonData dungeon = DataGlobals.Instance.GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId());
		int dungeonLevel = dungeon.Level;

		int amt = 1;
		string rewardText = "[FFD035]Treasure Reward";
		List<string> rewardsEquipmentKeys = new List<string>();

        // Clears the drops from any earlier opening so Update only animates this chest's items.
        _itemScripts.Clear();

        // The special drop comes first and is granted only once: CompleteTutorial on its id makes
        // HasSeenTutorial return true afterwards.
        if (_specialRewardId != null && PlayerGlobals.Instance.HasSeenTutorial(_specialRewardId) == false)
        {
            PlayerGlobals.Instance.AddItemToStorage(_specialRewardId, 1);
            PlayerGlobals.Instance.CompleteTutorial(_specialRewardId);
            GameObject obj = NGUITools.AddChild(treasureSprite.gameObject, ItemGraphic);
            obj.name = _specialRewardId;

            obj.transform.localPosition = new Vector3(-10, 0, 0);
            obj.transform.Find("Trail").gameObject.SetActive(true);

            tk2dSprite s = obj.GetComponent<tk2dSprite>();
			s.SetSprite(DataGlobals.Instance.GetEquipmentById(_specialRewardId).sprite);

			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.SUCCESS);

            DropObject newDrop = new DropObject();
            newDrop.graphic = obj.GetComponent<ShelfItemObject>();
            newDrop.startTime = Time.time;
            newDrop.yVelocity = Random.Range(0.85f, 2f);
            newDrop.xVelocity = Random.Range(-1.85f, 1.85f);
            _itemScripts.Add(newDrop);

            rewardText += "[-]\nx[B7FFC1]1[-] " + DataGlobals.Instance.GetEquipmentById(_specialRewardId).name;

        }
        // Rolling random item
        else if (Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentEquipDropRate() || !PlayerGlobals.Instance.AreGiftsUnlocked() || !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Obtained_First_Item))
		{
			// The upper bound of Random.Range on ints is exclusive. For example, MinDropCount 1,
			// rate 0 and level 4 give Range(1, 1 + 7), which yields 1 to 7; the clamp then keeps
			// the result within [rate + 1, rate + 14].
			amt = Random.Range(dungeon.MinDropCount + PlayerGlobals.Instance.GetEquipAmountRate(), PlayerGlobals.Instance.GetEquipAmountRate() + (Mathf.RoundToInt( PlayerGlobals.Instance.GetCharacterLevel() * 1.75f) + dungeon.MinDropCount));
			amt = Mathf.Clamp(amt, PlayerGlobals.Instance.GetEquipAmountRate() + 1, 14 + PlayerGlobals.Instance.GetEquipAmountRate());
			
			// The multiplier is applied after the clamp, so an event can push the amount above
			// rate + 14; for example, 7 times 2 gives 14 items.
			int rewardMultiplier = PlayerGlobals.Instance.CheckSpecialEventPrices("treasure_buff_equip");
			if (rewardMultiplier > 0)
			{
				amt *= rewardMultiplier;
			}

			for (int i = 0; i < amt; ++i)
			{
				string id = PlayerGlobals.Instance.GetRandomDroppable();
				rewardsEquipmentKeys.Add(id);
				PlayerGlobals.Instance.AddItemToStorage(id, 1);
			}

			// The plural "s" depends on the total count, so two copies of one item also get it.
			if (rewardsEquipmentKeys.Count > 1)
			{
				rewardText = string.Format("{0}s", rewardText);
			}

			_tempDict.Clear();

			foreach(string key in rewardsEquipmentKeys)
			{
				if(!_tempDict.ContainsKey(key))
				{
					_tempDict.Add(key, 0);
				}

				_tempDict[key]++;
			}

			foreach(KeyValuePair<string, int> kvp in _tempDict)
			{
				rewardText += string.Format("[-]\n - x[B7FFC1]{0}[-] {1}", kvp.Value, DataGlobals.Instance.GetEquipmentById(kvp.Key).name);
			}

            // Plays one prize sound per distinct id, then spawns one graphic per copy. Each
            // graphic starts at (-10, 0) relative to the chest, with an upward yVelocity of 0.85
            // to 2 and a sideways speed within ±1.85.
            foreach (KeyValuePair<string, int> kvp in _tempDict)
            {
                if (_tempDict.Count > 0)
                {
				   GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_SLOW, 1);
                }

                for (int i = 0; i < kvp.Value; ++i)
                {
				   GameObject obj = NGUITools.AddChild(treasureSprite.gameObject, ItemGraphic);
                   obj.name = kvp.Key;

                   obj.transform.localPosition = new Vector3(-10, 0, 0);
                   obj.transform.Find("Trail").gameObject.SetActive(true);

                   tk2dSprite s = obj.GetComponent<tk2dSprite>();
                   s.SetSprite(DataGlobals.Instance.GetEquipmentById(kvp.Key).sprite);

                   DropObject newDrop = new DropObject();
                   newDrop.graphic = obj.GetComponent<ShelfItemObject>();
                   newDrop.startTime = Time.time;
                   newDrop.yVelocity = Random.Range(0.85f, 2f);
                   newDrop.xVelocity = Random.Range(-1.85f, 1.85f);
                   _itemScripts.Add(newDrop);
                }
            }

		}
        // Rolling crafting item
        else if (Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentIngredientDropRate() && PlayerGlobals.Instance.AreGiftsUnlocked())
		{
            // The dungeon level is replaced by half the number of unlocked dungeons.
            // Mathf.RoundToInt rounds halves to even, so 5 dungeons give 2 and 7 give 4.
            dungeonLevel = Mathf.RoundToInt(PlayerGlobals.Instance._unlockedDungeons.Count / 2.0f);

			// With a level of 2, Range(2, 6) yields 2 to 5; the clamp caps the result at 10.
			amt = Random.Range(2, dungeonLevel + 4);
			amt = Mathf.Clamp(amt, 1, 10);

			for (int i = 0; i < amt; ++i)
			{
				string id = PlayerGlobals.Instance.GetRandomGiftForClickable();
				rewardsEquipmentKeys.Add(id);
				PlayerGlobals.Instance.AddItemToStorage(id, 1);
			}

			if (rewardsEquipmentKeys.Count > 1)
			{
				rewardText = string.Format("{0}s", rewardText);
			}

			_tempDict.Clear();

			foreach (string key in rewardsEquipmentKeys)
			{
				if (!_tempDict.ContainsKey(key))
				{
					_tempDict.Add(key, 0);
				}

				_tempDict[key]++;
			}

			foreach (KeyValuePair<string, int> kvp in _tempDict)
			{
				rewardText += string.Format("[-]\n - x[B7FFC1]{0}[-] {1}", kvp.Value, DataGlobals.Instance.GetEquipmentById(kvp.Key).name);
			}

            foreach (KeyValuePair<string, int> kvp in _tempDict)
            {
                if (_tempDict.Count > 0)
                {
				    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_SLOW, 1);
                }

                for (int i = 0; i < kvp.Value; ++i)
                {
					GameObject obj = NGUITools.AddChild(treasureSprite.gameObject, ItemGraphic);
                    obj.name = kvp.Key;

                    obj.transform.localPosition = new Vector3(-10, 0, 0);
                    obj.transform.Find("Trail").gameObject.SetActive(true);

                    tk2dSprite s = obj.GetComponent<tk2dSprite>();
                    s.SetSprite(DataGlobals.Instance.GetEquipmentById(kvp.Key).sprite);

                    DropObject newDrop = new DropObject();
                    newDrop.graphic = obj.GetComponent<ShelfItemObject>();
                    newDrop.startTime = Time.time;
                    newDrop.yVelocity = Random.Range(0.85f, 2f);
                    newDrop.xVelocity = Random.Range(-1.85f, 1.85f);
                    _itemScripts.Add(newDrop);
                }
            }
		}
		// Rolling fixture, apron, recipe, gold etc
		else
		{
			// Opens a colour tag that each case below closes after the prize name.
			rewardText += "[-]" + "\n" + "[a72aff]";
            
			// Add in gold instead
			int goldReward = Random.Range(100, ((dungeonLevel + 1) * 100));
			string name = "Gold";
			Constants.RewardCategory reward = Constants.RewardCategory.Resource;

			RewardData rewardData = PlayerGlobals.Instance.GetRandomReward(dungeonLevel);

			// A null reward keeps the Resource category, so only Resource runs without rewardData.
			// Every other case reads rewardData, which is then set.
			if(rewardData != null)
			{
				reward = rewardData.GetCategory();
			}
						
			switch (reward)
			{
				case Constants.RewardCategory.Resource:
					// Random.
					if(rewardData != null)
					{
						goldReward = rewardData.GetAmount();

						// Values 51 to 99 pass this test, so the chance is 49 percent. The amount
						// becomes a random value from itself up to just under double, then is
						// clamped to 100–5000.
						if (Random.Range(0, 100) > 50)
						{
							goldReward = Random.Range(goldReward, goldReward * 2);
						}

						goldReward = Mathf.Clamp(goldReward, 100, 5000);
					}

					PlayerGlobals.Instance.AddGold(goldReward);
					rewardText += string.Format("{0} {1}[-] Acquired", goldReward, name);
					break;
				case Constants.RewardCategory.Equipment:
					// goldReward is reused here as a quantity from 1 to 4.
					goldReward = Random.Range(1, 5);
					name = DataGlobals.Instance.GetEquipmentById(rewardData.GetId()).name;
					PlayerGlobals.Instance.AddItemToStorage(rewardData.GetId(), goldReward);
					rewardText += string.Format("{0}[-] x{1} Acquired", name, goldReward);
					break;
				case Constants.RewardCategory.Fixture:
					name = DataGlobals.Instance.GetFixtureById(rewardData.GetId()).name;
					PlayerGlobals.Instance.AddShelfToStorage(PlayerGlobals.Instance.ConvertFixtureToStruct(rewardData.GetId(), 1));
					rewardText += string.Format("{0}[-] Fixture Acquired", name);
					break;
				case Constants.RewardCategory.Recipe:
					name = DataGlobals.Instance.GetRecipeData(rewardData.GetId()).name;

					// AddRecipe returning false marks a recipe the player already knew; the text
					// says so, and the recipe appears in the reward either way.
					if (!PlayerGlobals.Instance.AddRecipe(rewardData.GetId()))
					{
						rewardText += string.Format("{0}[-] (Already Known)", name);
					}
					else
					{
						rewardText += string.Format("{0}[-] Learned", name);
					}
					break;
				case Constants.RewardCategory.Outfit:
					name = DataGlobals.Instance.GetDecorationData(rewardData.GetId()).name;
					if (PlayerGlobals.Instance.AddOutfit(rewardData.GetId()))
					{
						rewardText += string.Format("{0}[-] Outfit Acquired", name);
					}
					else
					{
						rewardText += string.Format("{0}[-] Outfit (Already Owned)", name);
					}
					break;
                case Constants.RewardCategory.Bag:
                    name = DataGlobals.Instance.GetProductData(rewardData.GetId()).name;
                    if (PlayerGlobals.Instance.AddBag(rewardData.GetId()))
                    {
                        rewardText += string.Format("{0}[-] Bag Acquired", name);
                    }
                    else
                    {
                        rewardText += string.Format("{0}[-] Bag (Already Owned)", name);
                    }
                    break;
			}

			// Every prize in this branch gets the UIGraphic at (0, 10) with depth 90, plus a
			// one-shot treasure particle effect.
			GameObject obj = NGUITools.AddChild(treasureSprite.gameObject, UIGraphic);
			// The sprite comes from rewardData, so it is set only when a reward was drawn.
			if (rewardData != null)
			{
				obj.GetComponent<UISprite>().spriteName = rewardData.GetSprite();
			}
			obj.GetComponent<UISprite>().MakePixelPerfect();
			obj.GetComponent<UISprite>().depth = 90;
			obj.transform.localPosition = new Vector3(0, 10, 0);

			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.TreasureEffect, obj.transform);
		}

		// The chest result is put above the summary _SetText already wrote, so both appear on the
		// rewards pane.
		if (_text.text != null)
		{
			_text.text = string.Format("{0}\n{1}", rewardText, _text.text);
		}

         StartCoroutine(_FinishTreasure());

	}

	private IEnumerator _FinishTreasure()
	{
        // Leaves 2.5 seconds for the drop animation before the rewards pane replaces the chests.
        yield return new WaitForSeconds(2.5f);

        _ShowItemsObtained();
	}

    private void _ResetTreasureChest()
    {
        if (_treasureSprite != null)
        {
            // Puts back the closed sprite and the resting scale of 2, undoing the 3.5 scale tween.
            _treasureSprite.spriteName = "trunk_00";
                _treasureSprite.transform.localScale = new Vector3(2f, 2f, 2f);
        }
        if (_treasureSprite2 != null)
        {
            _treasureSprite2.spriteName = "trunk_00";
                _treasureSprite2.transform.localScale = new Vector3(2f, 2f, 2f);
        }
        if (_treasureSprite3 != null)
        {
            _treasureSprite3.spriteName = "trunk_00";
                _treasureSprite3.transform.localScale = new Vector3(2f, 2f, 2f);
        }
    }

    protected void _ShowItemsObtained()
    {
        _paneTreasure.SetActive(false);
        _paneRewards.SetActive(true);
        // Treasure pane off and rewards pane on, then the window is opened.
        Open();
    }

    protected void _SetText(List<string> itemsObtained, List<string> warpedItems, int goldObtained, List<string> itemsUsed, bool didWin = false, bool didEscape = false)
    {
        // Both flags are always overwritten here, so the last call decides what _OnClose does.
        _win = didWin;
        _didEscape = didEscape;
        _tempDict = new Dictionary<string, int>();

        _tempDict.Clear();
        _text.text = string.Empty;

        if (didWin == true)
        {
            _title.text = "Completion Rewards";
            // Count all the items used
            if (itemsUsed != null)
            {
				// Counts repeated ids. For example, a used list of two potions and one bomb
				// becomes " - x2 ..." and " - x1 ..." lines.
				if (itemsUsed.Count > 0)
				{
					_text.text += "\n[ffcc00]Items Used:[-]\n";
				}

				foreach (string item in itemsUsed)
                {
                    if (_tempDict.ContainsKey(item) == false)
                    {
                        _tempDict.Add(item, 0);
                    }

                    _tempDict[item]++;
                }
            }

            if (_tempDict != null)
            {
                foreach (KeyValuePair<string, int> kvp in _tempDict)
                {
                    _text.text += string.Format(" - x[B7FFC1]{0}[-] {1}\n", kvp.Value, DataGlobals.Instance.GetEquipmentById(kvp.Key).name);
                }
            }

            _tempDict.Clear();

            _text.text += "\n";

            // Count all obtained items
            if (itemsObtained != null)
            {

				if (itemsObtained.Count > 0)
				{
					_text.text += "[ffcc00]Items Obtained:[-]\n";
				}

				foreach (string item in itemsObtained)
                {
                    if (_tempDict.ContainsKey(item) == false)
                    {
                        _tempDict.Add(item, 0);
                    }

                    _tempDict[item]++;
                }
            }

            foreach (KeyValuePair<string, int> kvp in _tempDict)
            {
                // Null or empty ids in the obtained list get no line.
                if (kvp.Key != null && kvp.Key != string.Empty)
                    _text.text += string.Format(" - x[B7FFC1]{0}[-] {1}\n", kvp.Value, DataGlobals.Instance.GetEquipmentById(kvp.Key).name);
            }

			// The gold is credited here while the text is built, so any call with a win and
			// positive gold adds it to the player.
			if (goldObtained > 0)
			{
				_text.text += "\n[ffcc00]Gold Obtained: [-][B7FFC1]" + goldObtained + "[-] G";
				PlayerGlobals.Instance.AddGold(goldObtained);
			}
        }
        else
        {
            _title.text = "You Lost :(";
            // On a loss, nothing is credited and only a fixed message is shown.
            _text.text = "\nAll your items fell to the ground!\n\nConsider [B7FFC1]Training[-] in Shop Mode to increase your [86ACBF]Attack[-] & [86ACBF]HP[-]";
        }
    }

	public override void _OnOpen()
	{
        // Clear children
		HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
		
		// Old belt buttons are destroyed before _Initialize adds new ones, so reopening does not
		// duplicate them.
		_Initialize();
		HideInfoText();

        // The armour and weapon icons are hidden when nothing is equipped in that slot.
        if (PlayerGlobals.Instance.GetSelfArmor() != null)
        {
            EquipmentData eq = DataGlobals.Instance.GetEquipmentById(PlayerGlobals.Instance.GetSelfArmor());
            _armorSprite.SetSprite(eq.sprite);
            _armorSprite.gameObject.SetActive(true);
        }
        else
        {
            _armorSprite.gameObject.SetActive(false);
        }

        if (PlayerGlobals.Instance.GetSelfWeapon() != null)
        {
            EquipmentData eq = DataGlobals.Instance.GetEquipmentById(PlayerGlobals.Instance.GetSelfWeapon());
            _weaponSprite.SetSprite(eq.sprite);
            _weaponSprite.gameObject.SetActive(true);
        }
        else
        {
            _weaponSprite.gameObject.SetActive(false);
        }

		// Re-enables the chests that the last opening disabled and puts the timeline back at 0.
		_DisableAllTreasures(false);
		_slider.value = 0;

		base._OnOpen();
	}

	public void ShowInfoText(string message)
	{
		_infoText.text = message;
		_infoText.gameObject.SetActive(true);
	}

	public void HideInfoText()
	{
		// The buff grid is also shown or hidden again here, based on the Merchant_Selling quest.
		_infoText.text = string.Empty;
		_infoText.gameObject.SetActive(false);

		// only show if we've bought one
		_buffGrid.gameObject.SetActive(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Merchant_Selling));
	}

    public override void _OnClose()
	{
		// Cleanup runs in a fixed order: tutorial flag, panes, chests and end-of-day display, then
		// unlocks, then the dungeon reset.
		PlayerGlobals.Instance.CompleteTutorial(PlayerGlobals.Instance.GetCurrentWorld());

		_specialRewardId = null;

        if (_paneRewards != null)
        {
            _paneRewards.SetActive(false);
        }

 		if (_paneTutorial != null)
        {
            _paneTutorial.SetActive(false);
        }

		if (_paneTreasure != null)
		{
			_paneTreasure.SetActive(false);
		}

		_ResetTreasureChest();

		PlayerGlobals.Instance.DoEndDayDisplayStuff();
        
		// Tick up unlocks for defeating the final boss
		Constants.UnlockId unlock = Constants.UnlockId.None;
        Constants.UnlockId extraUnlock = Constants.UnlockId.None;

        // Only a win without escape can apply unlocks. _win and _didEscape come from the latest
        // _SetText call.
        if (_win == true && _didEscape == false)
        {
            DungeonData dungeon = DataGlobals.Instance.GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId());

            // This won't occur if we haven't encounted our first dungeon
            if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.First_Time_Shop) == true)
            {
                // Added this so medals are counted for dungeon clearings
                unlock = dungeon.UnlocksThis;
            }

            if (unlock != Constants.UnlockId.None)
            {
                PlayerGlobals.Instance.Unlock(unlock);
                // Most area unlocks also set the "Beat" flag of the area before them, and the
                // crystal obtains open the next crystal. The pixel isle and cave cases call Unlock
                // again with the same id.
                switch (unlock)
                {
                    case Constants.UnlockId.Unlock_Plains_Area:
                        extraUnlock = Constants.UnlockId.Beat_Desert_Area;
                        break;
                    case Constants.UnlockId.Unlock_Mountain_Area:
                        extraUnlock = Constants.UnlockId.Beat_Plains_Area;
                        break;
                    case Constants.UnlockId.Unlock_Snow_Area:
                        extraUnlock = Constants.UnlockId.Beat_Mountain_Area;
                        break;
                    case Constants.UnlockId.Unlock_Island_Area:
                        extraUnlock = Constants.UnlockId.Beat_Snow_Area;
                        break;
                    case Constants.UnlockId.Unlock_Forest_Dungeon:
                        extraUnlock = Constants.UnlockId.Beat_Island_Area;
                        break;
                    case Constants.UnlockId.obtain_crystal_1:
                        extraUnlock = Constants.UnlockId.unlock_crystal_2;
                        break;
                    case Constants.UnlockId.obtain_crystal_2:
                        extraUnlock = Constants.UnlockId.unlock_crystal_3;
                        break;
                    case Constants.UnlockId.obtain_crystal_3:
                        extraUnlock = Constants.UnlockId.unlock_crystal_4;
                        break;
                    case Constants.UnlockId.pixel_isle_dungeon00:
                        PlayerGlobals.Instance.Unlock(unlock);
                        break;
                    case Constants.UnlockId.pixel_isle_dungeon01:
                        PlayerGlobals.Instance.Unlock(unlock);
                        break;
                    case Constants.UnlockId.pixel_isle_dungeon02:
                        PlayerGlobals.Instance.Unlock(unlock);
                        break;
                    case Constants.UnlockId.pixel_isle_dungeon03:
                        PlayerGlobals.Instance.Unlock(unlock);
						extraUnlock = Constants.UnlockId.Unlock_Pixel_Isle_Shop;
						break;
                    case Constants.UnlockId.cave_endless_dungeon00:
                        PlayerGlobals.Instance.Unlock(unlock);
                        break;
                    case Constants.UnlockId.cave_endless_dungeon01:
                        PlayerGlobals.Instance.Unlock(unlock);
                        break;
                    case Constants.UnlockId.cave_endless_dungeon02:
                        PlayerGlobals.Instance.Unlock(unlock);
                        break;
                    default:
                        break;
                }

                if (extraUnlock != Constants.UnlockId.None)
                {
                    // The extra unlock logs a message, and may also unlock the loan, only when
                    // Unlock returns true. The loan requires the Island area unlock while in Shop
                    // game mode.
                    if (PlayerGlobals.Instance.Unlock(extraUnlock) == true)
                    {
						HelperGlobals.Instance.SendMessage(string.Format("Unlocking extra dungeon quest {0}", extraUnlock), Constants.DebugType.Message);

                        if (unlock == Constants.UnlockId.Unlock_Island_Area && PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Shop)
                        {
                            HelperGlobals.Instance.SendMessage(string.Format("Unlocking loan {0}", extraUnlock), Constants.DebugType.Message);
                            PlayerGlobals.Instance.Unlock(Constants.UnlockId.Pay_Off_Student_Loan);
                        }
                    }
                }

				// Saves only when a dungeon unlock was applied.
				PlayerGlobals.Instance.AutoSaveExternal();
            }
        }

        // This runs after the unlock code, which still needs the current dungeon id.
        PlayerGlobals.Instance.ResetCurrentDungeon();
        _win = false;
        _didEscape = false;
		
		// Removes all prize graphics spawned under the chests.
		if (_treasureSprite != null)
		{
			HelperGlobals.Instance.DestroyAllChildren(_treasureSprite.transform);
		}
		if (_treasureSprite2 != null)
		{
			HelperGlobals.Instance.DestroyAllChildren(_treasureSprite2.transform);
		}
		if (_treasureSprite3 != null)
		{
			HelperGlobals.Instance.DestroyAllChildren(_treasureSprite3.transform);
		}

        // Emptied together with the graphics, so Update does not move destroyed objects.
        _itemScripts.Clear();

		// Wait 4 seconds then get them back to the over world in case they wander off
		if(secondChance == null && gameObject != null && gameObject.activeSelf)
		{
			// The handle is cleared only in OnDisable, so while the object stays enabled, a later
			// close starts no new fallback.
			secondChance = StartCoroutine(_SecondChance());
		}

		base._OnClose();
	}

	private IEnumerator _SecondChance()
	{
		// OnDisable stops all coroutines, so if the window is disabled within these 4 seconds,
		// this check never runs.
		yield return new WaitForSeconds(4);

		// Reload the world map, its a failsafe method
		if(!GuiGlobals.Instance.IsWorldStarted())
		{
			GuiGlobals.Instance.ShowWorldMap();
		}
	}

	public void ShowEscapeButton(bool b)
	{
		// _backButton is the inherited back button; _OnBack runs the escape.
		_backButton.gameObject.SetActive(b);
	}

	public void ShowTameButton(bool b)
	{
		_tameButton.gameObject.SetActive(b);
	}

	public override void _OnBack()
	{
		// Escape happens only when all three singletons exist; otherwise the back action does
		// nothing.
		if (BattleManager.Instance != null && FollowerManager.Instance != null && PlayerGlobals.Instance != null)
		{
			BattleManager.Instance.EscapeFight();
			// Puts the followers into the "Formation_HO" state and hides both escape and tame
			// buttons through GuiGlobals.
			FollowerManager.Instance.SetStates("Formation_HO");
			GuiGlobals.Instance.ShowEscapeButton(false);
			GuiGlobals.Instance.ShowTameButton(false);
		}
	}

    private void OnDisable()
    {
        // Stops every coroutine on this window, including a pending health catch-up, the chest
        // finish and the world map fallback. Clearing the handle lets the next close start a new
        // fallback.
        secondChance = null;
        StopAllCoroutines();
    }

	#endregion
}
