/*
 * Drives a character creation window in three steps: the player picks a name, gender, appearance
 * and game mode; then answers three multiple-choice groups; then sees a loan story before heading
 * to the world map. Four selection indices and an animator id pick the skin, hair, hair color and
 * clothing entries from the animator data, and `_UpdateGraphic` redraws the preview from them.
 * `_OnSubmitCharacterClick` copies the choices into `PlayerGlobals` and swaps the appearance panel
 * for the story panel. `_fakeButton` then swaps itself for `_doneButton`, and `_doneButton` saves
 * the group answers and runs a timed animation that closes the window.
 */
using UnityEngine;
using System.Collections;

public class ContainerCreateCharacter : BaseWindow
{
	// Layout stuff
	private Transform _panel;
	private Transform _panelButtons;
	
	// Big Important Buttons
    private UIButton _submitButton;		//Create character button
	private UILabel _labelName;
	private UIToggle _maleToggle;
	private UIToggle _femaleToggle;
	private UIToggle _toggleEasy;
	private UIToggle _toggleNormal;
	private UIToggle _toggleHalfLoan;
	private UIToggle _toggleSandbox;
	
	// Buttons for selecting appearnce stuff
    private UIButton _hairPrev;
    private UIButton _hairNext;
    private UIButton _hairColorPrev;
    private UIButton _hairColorNext;
    private UIButton _skinPrev;
    private UIButton _skinNext;
    private UIButton _clothingPrev;
    private UIButton _clothingNext;
	private tk2dSprite _spriteSkin;
	private tk2dSprite _spriteHair;
	private tk2dSprite _spriteClothing;
	
	//Post Graphic selection stuff
	private Transform _panelStoryButtons;
    private UIButton _doneButton;
    private UILabel _storyLabel;
	private UIButton _fakeButton;
	private GameObject _otherCharacter;
	
	// For accessing AnimatorData
	private string _animId;
    /// <summary>
    /// Starts as 'm', so `_OnAwake` picks the male animator id before any toggle is read.
    /// `OnChangeGender` compares against this value to tell a real gender switch from a repeat
    /// notification.
    /// </summary>
    private char _currGender = 'm';
    /// <summary>
    /// Each of the four counters is an index into its list in the animator data, or into
    /// `Constants.HairColors` for hair color. The arrow handlers keep them in [0, count-1], and a
    /// gender change resets them to 0.
    /// </summary>
    private int _hairCtr;
    private int _hColorCtr;
    private int _skinCtr;
    private int _clothingCtr;

    // Use this for initialization
    public override void _OnAwake()
    {
        // Create character buttons
        _panel = transform.Find("Panel");
        // `_panelButtons` holds the appearance controls and `_panelStoryButtons` holds the story
        // step. `_OnSubmitCharacterClick` and `_OnClose` swap which of the two is active.
        _panelButtons = _panel.Find("Buttons");

        _submitButton = _panelButtons.Find("SubmitButton").GetComponent<UIButton>();
        _submitButton.onClick.Add(new EventDelegate(_OnSubmitCharacterClick));

        _labelName = _panelButtons.Find("Name/Label").GetComponent<UILabel>();
        // Called right after `_labelName` is found, because `_UpdateName` writes into that label.
        _UpdateName();

        _maleToggle = _panelButtons.Find("GenderMale").GetComponent<UIToggle>();
        // Both gender toggles share one handler, which reads both toggle values to decide the new
        // gender.
        _maleToggle.onChange.Add(new EventDelegate(OnChangeGender));

        _femaleToggle = _panelButtons.Find("GenderFemale").GetComponent<UIToggle>();
        _femaleToggle.onChange.Add(new EventDelegate(OnChangeGender));

        _hairPrev = _panelButtons.Find("HairPrevArrow").GetComponent<UIButton>();
        _hairPrev.onClick.Add(new EventDelegate(_OnHairPrevClick));

        _hairNext = _panelButtons.Find("HairNextArrow").GetComponent<UIButton>();
        _hairNext.onClick.Add(new EventDelegate(_OnHairNextClick));

        _hairColorPrev = _panelButtons.Find("HColorPrevArrow").GetComponent<UIButton>();
        _hairColorPrev.onClick.Add(new EventDelegate(_OnHColorPrevClick));

        _hairColorNext = _panelButtons.Find("HColorNextArrow").GetComponent<UIButton>();
        _hairColorNext.onClick.Add(new EventDelegate(_OnHColorNextClick));

        _skinPrev = _panelButtons.Find("SkinPrevArrow").GetComponent<UIButton>();
        _skinPrev.onClick.Add(new EventDelegate(_OnSkinPrevClick));

        _skinNext = _panelButtons.Find("SkinNextArrow").GetComponent<UIButton>();
        _skinNext.onClick.Add(new EventDelegate(_OnSkinNextClick));

        _clothingPrev = _panelButtons.Find("ClothingPrevArrow").GetComponent<UIButton>();
        _clothingPrev.onClick.Add(new EventDelegate(_OnClothingPrevClick));

        _clothingNext = _panelButtons.Find("ClothingNextArrow").GetComponent<UIButton>();
        _clothingNext.onClick.Add(new EventDelegate(_OnClothingNextClick));
		
		// Post Appeanrance selection buttons
		_panelStoryButtons = _panel.Find("StoryButtons");
        
        _doneButton = _panelStoryButtons.Find("DoneButton").GetComponent<UIButton>();
		_doneButton.enabled = true;
        _doneButton.onClick.Add(new EventDelegate(_OnSubmitDoneClick));
		// The Done button starts hidden. `_fakeButton` is shown in its place until
		// `_OnStartStoryIGuess` swaps them.
		_doneButton.gameObject.SetActive(false);
		
		_fakeButton = _panelStoryButtons.Find("FakeDone").GetComponent<UIButton>(); 
		_fakeButton.enabled = true;
        _fakeButton.onClick.Add(new EventDelegate(_OnStartStoryIGuess));
		_fakeButton.gameObject.SetActive(true);

        // The story panel is deactivated here, yet `_storyLabel` and `_otherCharacter` are still
        // looked up below; `Transform.Find` also searches inactive children.
        _panelStoryButtons.gameObject.SetActive(false);

        _storyLabel = _panelStoryButtons.Find("Accents/Label").GetComponent<UILabel>();

        // Sprites
        _spriteSkin = _panel.Find("GraphicCharacter").GetComponent<tk2dSprite>();
        _spriteHair = _spriteSkin.transform.Find("Hair").GetComponent<tk2dSprite>();
        _spriteClothing = _spriteSkin.transform.Find("Clothing").GetComponent<tk2dSprite>();
        // `_currGender` is still its initial 'm' here, so this gives "self00_m". `_OnOpen`
        // recomputes the id from the male toggle anyway.
        _animId = _currGender == 'f' ? "self00_f" : "self00_m";

		//Other character
		_otherCharacter = _panelStoryButtons.Find("OtherCharacter").gameObject;
		_otherCharacter.SetActive(false);
		
		//Game Mode
		_toggleEasy = _panel.Find("EasyToggle").GetComponent<UIToggle>();
		// The easy toggle has its own handler, while the other three difficulty toggles share
		// `_OnToggleDifficulty`.
		_toggleEasy.onChange.Add(new EventDelegate(_OnEasyToggle));
		
		_toggleNormal = _panel.Find("NormalToggle").GetComponent<UIToggle>();
		_toggleNormal.onChange.Add(new EventDelegate(_OnToggleDifficulty));
		
		_toggleHalfLoan = _panel.Find("HalfLoanToggle").GetComponent<UIToggle>();
		_toggleHalfLoan.onChange.Add(new EventDelegate(_OnToggleDifficulty));
		
		_toggleSandbox = _panel.Find("SandboxToggle").GetComponent<UIToggle>();
		_toggleSandbox.onChange.Add(new EventDelegate(_OnToggleDifficulty));
		// Runs once after all four difficulty toggles are assigned, so the game mode matches their
		// initial checked state before the player touches them.
		_OnToggleDifficulty();
    }

    public override void _OnOpen()
    {
        // Derives the animator id from the toggle state each time the window opens, then redraws
        // the preview and draws a fresh random name for the gender in `_currGender`.
        _animId = _maleToggle.value ? "self00_m" : "self00_f";
        _UpdateGraphic();
        _UpdateName();
        base._OnOpen();
    }

/*/////////////////////////////////////////////////////////////////////////////
	
	Turns on EASY MODE
	
/////////////////////////////////////////////////////////////////////////////*/
    private void _OnEasyToggle()
    {
        // Handler for `_toggleEasy` only. When checked it sets Sandbox mode; when unchecked it
        // sets Story mode.
        HelperGlobals.Instance.SendMessage("Easy Toggled " + _toggleEasy.value, Constants.DebugType.Message);
		
        if (_toggleEasy.value)
        {               
            PlayerGlobals.Instance.SetGameMode(Constants.GameMode.Sandbox);
			
			// The PlayerPrefs flag makes the badge note appear only once per device, not once per
			// character.
			if (!PlayerPrefs.HasKey("HasSeenEasyWarning_Beta"))
			{	// Log appearance warning.
				GuiGlobals.Instance.ShowSimpleMessage ("NOTE:\nYou cannot earn Badges in Easy Mode"); 
				PlayerPrefs.SetInt("HasSeenEasyWarning_Beta", 1);
			}
		}
		
        else 
        { 
            PlayerGlobals.Instance.SetGameMode(Constants.GameMode.Story);
        }
    }
	
/*/////////////////////////////////////////////////////////////////////////////
	
	Change Game Mode
	
/////////////////////////////////////////////////////////////////////////////*/
	private void _OnToggleDifficulty()
    {
		//Sandbox Mode
		if (_toggleSandbox.value)
		{
			// Checks run in priority order: Sandbox, then Half Loan (Easy mode), then Story as the
			// fallback. For example, if no toggle is checked, or only Normal is, the mode becomes
			// Story.
			HelperGlobals.Instance.SendMessage("Sandbox Toggled " + _toggleSandbox.value, Constants.DebugType.Message);     
            PlayerGlobals.Instance.SetGameMode(Constants.GameMode.Sandbox);
			
			// Introduce Sandbox Mode
			if (!PlayerPrefs.HasKey("HasSeenEasyWarning"))
			{// Log appearance warning.
				GuiGlobals.Instance.ShowSimpleMessage ("NOTE:\nYou cannot earn Badges in Easy Mode"); 
				PlayerPrefs.SetInt("HasSeenEasyWarning", 1);
			}
		}
		
		//Easy - Half Loan
		else if (_toggleHalfLoan.value)
		{
			HelperGlobals.Instance.SendMessage("Easy Toggled " + _toggleHalfLoan.value, Constants.DebugType.Message);     
			PlayerGlobals.Instance.SetGameMode(Constants.GameMode.Easy);
		}
		
		//Normal - Full Loan
		else
		{
			HelperGlobals.Instance.SendMessage("Normal Toggled " + _toggleNormal.value, Constants.DebugType.Message);     
			PlayerGlobals.Instance.SetGameMode(Constants.GameMode.Story);
		}
	}

/*/////////////////////////////////////////////////////////////////////////////
	
	Change Name
	
/////////////////////////////////////////////////////////////////////////////*/
    private void _UpdateName()
    {
        // The name depends only on `_currGender`, so callers must update the gender before calling
        // this.
        _labelName.text = HelperGlobals.Instance.GetRandomName(_currGender);
    }

    /// <summary>
    /// Despite its name, this also picks random indices for hair, hair color, skin and clothing.
    /// Unity's integer `Random.Range` excludes the upper bound, so a list of 5 hair styles gives
    /// 0..4, always a valid index.
    /// </summary>
    public void RandomizeName()
    {
        _hairCtr = Random.Range(0, DataGlobals.Instance.GetAnimatorDataById(_animId).GetHair().Count);
        _hColorCtr = Random.Range(0, Constants.HairColors.Count);
        _skinCtr = Random.Range(0, DataGlobals.Instance.GetAnimatorDataById(_animId).GetSkin().Count);
        _clothingCtr = Random.Range(0, DataGlobals.Instance.GetAnimatorDataById(_animId).GetClothing().Count);

        _UpdateGraphic();
        _UpdateName();
    }


/*/////////////////////////////////////////////////////////////////////////////
	
	GENDER SELECTION
	
/////////////////////////////////////////////////////////////////////////////*/
    public void OnChangeGender()
    {
        // Do nothing if there was no change of gender
        if (_currGender == 'm' && _maleToggle.value || _currGender == 'f' && _femaleToggle.value)
        {
            // The handler runs on every change of either toggle. This guard returns when the
            // checked toggle already matches `_currGender`, so the indices and name are not reset
            // again for the same gender.
            return;
        }

        if (_femaleToggle.value)
        {
            _currGender = 'f';
            _animId = "self00_f";
        }
        else
        {
            _currGender = 'm';
            _animId = "self00_m";
        }

        // Indices are reset because the other gender's animator data may have shorter lists, and
        // an old index could then fall outside them.
        _hairCtr = 0;
        _hColorCtr = 0;
        _skinCtr = 0;
        _clothingCtr = 0;

        _UpdateGraphic();
        _UpdateName();
    }

	
    
	
	/*/////////////////////////////////////////////////////////////////////////////
	
	UPDATE APPEARANCE GRAPHICS
	
/////////////////////////////////////////////////////////////////////////////*/
	private void _UpdateGraphic()
    {
        // Each index is turned into a sprite name from the animator data, then into a tk2d sprite
        // id on that sprite's collection.
        var data = DataGlobals.Instance.GetAnimatorDataById(_animId);

        // Update the skin
        _spriteSkin.spriteId = _spriteSkin.GetSpriteIdByName(data.GetSkinByIndex(_skinCtr));

        // Update the hair
        _spriteHair.spriteId = _spriteHair.GetSpriteIdByName(data.GetHairByIndex(_hairCtr));
        // Hair is recolored by tinting the sprite with a hex color from `Constants.HairColors`,
        // not by switching sprites.
        _spriteHair.color = HelperGlobals.Instance.HexToColor(Constants.HairColors[_hColorCtr]);

        // Update the clothing
        _spriteClothing.spriteId = _spriteClothing.GetSpriteIdByName(data.GetClothingByIndex(_clothingCtr));
    }
	
	/*/////////////////////////////////////////////////////////////////////////////
	
	SUBMIT 1: SUBMIT NEW CHARACTER (Name, Gender, Hair, Clothes, etc)
	
/////////////////////////////////////////////////////////////////////////////*/
	// Submit the character and show the post creation dialog
    protected void _OnSubmitCharacterClick()
    {
        // Reads from the same data and indices as `_UpdateGraphic`, so the stored character
        // matches the preview shown.
        var data = DataGlobals.Instance.GetAnimatorDataById(_animId);
        
        PlayerGlobals.Instance.SetNewSelfGraphic(_labelName.text,
                                   data.GetSkinByIndex(_skinCtr),
                                   data.GetHairByIndex(_hairCtr),
                                   HelperGlobals.Instance.HexToColor(Constants.HairColors[_hColorCtr]),
                                   data.GetClothingByIndex(_clothingCtr),
                                   _currGender);

        _panelButtons.gameObject.SetActive(false);
        _panelStoryButtons.gameObject.SetActive(true);
        // Reads the name back through `PlayerGlobals.GetPlayerName` after `SetNewSelfGraphic` has
        // stored the label text. In the markup, `[ffff66]` colors the text and `[-]` ends the
        // color.
        _storyLabel.text = string.Format("Congratulations [ffff66]{0}[-]! You just graduated from Pixel University's [33ccdd]General Store Keepery With Basic Hero Training[-] Course! Please tell us a little bit about yourself.", PlayerGlobals.Instance.GetPlayerName());

        // Randomly checkmark stuff in the 3 panels (for fun!)
        for (int i = 1; i <= 3; i++)
        {
            Transform group = _panelStoryButtons.Find(("Group" + i));
            // `Random.Range(1, 5)` yields 1 to 4, which matches the Toggle1..Toggle4 that
            // `_OnSubmitDoneClick` scans.
            group.Find(("Toggle" + Random.Range(1, 5))).GetComponent<UIToggle>().value = true;
        }
		
		// don't show game difficulty toggles
		_toggleEasy.gameObject.SetActive(false);
		_toggleHalfLoan.gameObject.SetActive(false);
		_toggleNormal.gameObject.SetActive(false);
		_toggleSandbox.gameObject.SetActive(false);
    }
	
/*/////////////////////////////////////////////////////////////////////////////
	
	SUBMIT2: Submit Student Loan Data
	
/////////////////////////////////////////////////////////////////////////////*/
	// Show player stats after completing the character creation
    protected void _OnStartStoryIGuess()
    {
        // Hiding the groups keeps their toggle values. `_OnSubmitDoneClick` still reads the
        // checked answers after this.
        for (var i = 1; i <= 3; i++)
        {
            _panelStoryButtons.Find(("Group" + i)).gameObject.SetActive(false);
        }
        
        // The number of weeks is the entry count of the loan curve. `{1:#,###0}` adds thousands
        // separators, so a loan of 25000 shows as "25,000".
        string storyText = string.Format("[ffcc66]Some NPC[-]: Congratulations [86ACBF]{0}[-], you're done with school. Your student loans add up to [ffff66]{1:#,###0}[-] Gold. Please pay in {2} weeks time or you will die.", PlayerGlobals.Instance.GetPlayerName(), DataGlobals.Instance.GetStudentLoan(), DataGlobals.Instance.GetLoanCurve().Count);
        storyText += string.Format("\n[86ACBF]{0}[-]: I don't have any money what should I do?", PlayerGlobals.Instance.GetPlayerName());
        // Easy here means the mode set by the Half Loan toggle in `_OnToggleDifficulty`. In that
        // mode the whole text is replaced before the shared closing lines are added.
        if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy)
        {
            storyText = string.Format("[ffcc66]Some NPC[-]: Congratulations [86ACBF]{0}[-], you're done with school. Your student loans add up to [ffff66]{1:#,###0}[-] Gold. But your dad paid it for you.", PlayerGlobals.Instance.GetPlayerName(), DataGlobals.Instance.GetStudentLoan(), DataGlobals.Instance.GetLoanCurve().Count);
            storyText += string.Format("\n[86ACBF]{0}[-]: I 'm so bored what should I do?", PlayerGlobals.Instance.GetPlayerName());
            // In Easy mode the loan is paid here, before the Done button is shown, so the player
            // starts the world map already free of debt; dad's gold pays it, not the player's.
            PlayerGlobals.Instance.AddGold(100000);
            PlayerGlobals.Instance.PayLoan(100000);
        }
        storyText += string.Format("\n[ffcc66]Some NPC[-]: Open up a shop or something.\n[86ACBF]{0}[-]: Okay.", PlayerGlobals.Instance.GetPlayerName());

        // The story dialogue is drawn as the Done button's own text, while `_storyLabel` shows
        // only the loan total.
        _doneButton.transform.Find("Text").GetComponent<UILabel>().text = storyText;
		
		
		_storyLabel.text = string.Format("{0}'s Total Loan: [ffff66]{1:#,###0}[-] Gold", PlayerGlobals.Instance.GetPlayerName(), DataGlobals.Instance.GetStudentLoan());
        
        // show character
        _otherCharacter.SetActive(true);
        
        // toggle buttons
        _doneButton.gameObject.SetActive (true);
        // Swaps the buttons so the next click runs `_OnSubmitDoneClick` instead of this method.
        _fakeButton.gameObject.SetActive (false);
    }
	
	// Submit either optional "HEY" Choices
    protected void _OnSubmitDoneClick()
    {
        // The button component is disabled at the start of submission, and the coroutine disables
        // it again.
        _doneButton.enabled = false;
        for (var i = 1; i <= 3; i++)
        {
            var group = _panelStoryButtons.Find(("Group" + i));

            // Takes only the first checked toggle in each group, because `break` leaves the inner
            // loop. A group with no checked toggle saves nothing and calls no preference setter.
            for (var j = 1; j <= 4; j++)
            {
                if (group.Find("Toggle" + j).GetComponent<UIToggle>().value)
                {
                    // The key joins the save slot and group number. For example, slot 2 and group
                    // 3 give "_SaveFile_2:Group3".
                    string saveFile = string.Format("{0}{1}:Group{2}", "_SaveFile_", PlayerGlobals.Instance.GetSaveSlotNumber(), i);
                    string character = string.Format("{0}", (group.Find("Toggle" + j + "/Label").GetComponent<UILabel>()).text);

                    //Debug - Save
                    if (PlayerPrefs.HasKey(saveFile))
                    {
                        HelperGlobals.Instance.SendMessage(string.Format("Overwriting choices for key {0}", saveFile), Constants.DebugType.Warning);
                    }

                    // Branches on the group's object name, so Group1 to Group3 map to dream, value
                    // and pet. A group under any other name is saved to PlayerPrefs only.
                    switch (group.name)
                    {
                        case "Group1":
                            PlayerGlobals.Instance.SetPreferenceDream(character);
                            break;
                        case "Group2":
                            PlayerGlobals.Instance.SetPreferenceValue(character);
                            break;
                        case "Group3":
                            PlayerGlobals.Instance.SetPreferencePet(character);
                            break;
                    }
                   
                    PlayerPrefs.SetString(saveFile, character);
                    break;
                }
            }
        }

		//Reset Warnings
        PlayerGlobals.Instance.ResetAllWarnings();
		
		//Show World Map
		StartCoroutine(_ShowWorldMapDelay());
    }
	
	// Some animations for LAST selection
	private IEnumerator _ShowWorldMapDelay()
	{
		_storyLabel.text = "All set! You are now heading to [B7FFC1]World Map[-]!";
		_doneButton.enabled = false;
		// The first wait leaves the "All set" message on screen for one second before the
		// character is hidden.
		yield return new WaitForSeconds(1f);
		
		// Hide character
        _otherCharacter.SetActive(false);
		
		// Show bus 
		_spriteSkin.transform.Find("Bus").gameObject.SetActive(true);
		// Slides the character sprite, with its Bus child now shown, to local x=500 over 2
		// seconds. It keeps its current y and z.
		TweenPosition.Begin(_spriteSkin.gameObject, 2f, //duration
			new Vector3(500, _spriteSkin.transform.localPosition.y, _spriteSkin.transform.localPosition.z)
		);
		// Waits 2.5 seconds, longer than the 2-second tween, so the slide finishes before the
		// window closes.
		yield return new WaitForSeconds(2.5f);

        Close();
        GuiGlobals.Instance.ShowWorldMap();
        // Refreshes the gold display after the window closes, so gold added in Easy mode shows on
        // the world map.
        GuiGlobals.Instance.UpdateGold(PlayerGlobals.Instance.GetGold(), 0);
	}

    
/*/////////////////////////////////////////////////////////////////////////////
	
	BUTTON CONTROLLERS - (Change Outfit Change Appearance)
	
/////////////////////////////////////////////////////////////////////////////*/
/////////////////////////////////////////////////////////////////////////////
// HAIR
/////////////////////////////////////////////////////////////////////////////

    protected void _OnHairNextClick()
    {
        var max = DataGlobals.Instance.GetAnimatorDataById(_animId).GetHair().Count;
        // Wraps forward with modulo, so with 4 styles index 3 goes to 0. The list must be
        // non-empty, because a count of 0 makes `%` throw `DivideByZeroException`.
        _hairCtr = (_hairCtr + 1) % max;
        _UpdateGraphic();
    }

    protected void _OnHairPrevClick()
    {
        var max = DataGlobals.Instance.GetAnimatorDataById(_animId).GetHair().Count;
        // Wraps backward by hand instead of using modulo, since C# `%` keeps the sign and (0 - 1)
        // % 4 would give -1. With 4 entries, index 0 goes to 3.
        if (_hairCtr - 1 < 0)
        {
            _hairCtr = max - 1;
        }
        else
        {
            _hairCtr--;
        }
        _UpdateGraphic();
    }

/////////////////////////////////////////////////////////////////////////////
// HAIR COLOR
/////////////////////////////////////////////////////////////////////////////

    protected void _OnHColorNextClick()
    {
        var max = Constants.HairColors.Count;
        // Hair color cycles through the fixed `Constants.HairColors` list, so unlike the other
        // counters its range does not change with gender.
        _hColorCtr = (_hColorCtr + 1) % max;
        _UpdateGraphic();
    }

    protected void _OnHColorPrevClick()
    {
        var max = Constants.HairColors.Count;
        if (_hColorCtr - 1 < 0)
        {
            _hColorCtr = max - 1;
        }
        else
        {
            _hColorCtr--;
        }
        _UpdateGraphic();
    }

/////////////////////////////////////////////////////////////////////////////
// SKIN
/////////////////////////////////////////////////////////////////////////////

    protected void _OnSkinNextClick()
    {
        var max = DataGlobals.Instance.GetAnimatorDataById(_animId).GetSkin().Count;
        _skinCtr = (_skinCtr + 1) % max;
        _UpdateGraphic();
    }

    protected void _OnSkinPrevClick()
    {
        var max = DataGlobals.Instance.GetAnimatorDataById(_animId).GetSkin().Count;
        if (_skinCtr - 1 < 0)
        {
            _skinCtr = max - 1;
        }
        else
        {
            _skinCtr--;
        }
        _UpdateGraphic();
    }

/////////////////////////////////////////////////////////////////////////////
// CLOTHING (For Preview Panel_
/////////////////////////////////////////////////////////////////////////////

    protected void _OnClothingNextClick()
    {
        var max = DataGlobals.Instance.GetAnimatorDataById(_animId).GetClothing().Count;
        _clothingCtr = (_clothingCtr + 1) % max;
        _UpdateGraphic();
    }

    protected void _OnClothingPrevClick()
    {
        var max = DataGlobals.Instance.GetAnimatorDataById(_animId).GetClothing().Count;
        if (_clothingCtr - 1 < 0)
        {
            _clothingCtr = max - 1;
        }
        else
        {
            _clothingCtr--;
        }
        _UpdateGraphic();
    }

    public override void _OnClose()
    {
		// Puts the panels back to the appearance step for the next open and hides the character
		// sprite. `OnEnable` turns the sprite on again.
		_panelStoryButtons.gameObject.SetActive(false);
        _panelButtons.gameObject.SetActive(true);
        _spriteSkin.gameObject.SetActive(false);
        base._OnClose();
    }

    void OnEnable()
    {
        // Paired with `_OnClose`, which hides the sprite, so the preview shows again each time
        // this component is enabled.
        _spriteSkin.gameObject.SetActive(true);
    }
}
