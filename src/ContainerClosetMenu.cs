/*
 * Closet window that lists outfits and previews the player character, built from skin, hair and
 * clothing sprites. The mode set through SetMode decides what _OnOpen builds. Owned lists the
 * player's outfits and applies a click as a real clothing change. Boutique lists catalogue outfits
 * the player lacks and has unlocked, changes only the preview on click, and shows the hairstyle
 * controls. The hair and hair colour arrows cycle indexes that _UpdateGraphic applies to the
 * preview, and a confirmed 50000 gold purchase writes them to the player. _OnOpen rebuilds the
 * list and resyncs the indexes from the player's current look on every open.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;

public class ContainerClosetMenu : BaseWindow
{
    public GameObject                   OutfitButton;
    protected UILabel                   _name;
    protected UILabel                   _desc;
    protected UIScrollView              _scrollview;
    protected UIGrid                    _grid;
    protected List<UIButton>            _buttonOutfits;
    protected tk2dSprite                _skin;
    protected tk2dSprite                _hair;
    protected tk2dSprite                _clothing;

    private Transform          _panelButtons;
    /// <summary>
    /// _hairCtr indexes the hair list of the current animator data and _hColorCtr indexes
    /// Constants.HairColors. Both are reset in _OnOpen with IndexOf, so either is -1 when the
    /// player's current look is not in its list.
    /// </summary>
    private int         _hairCtr;
    private int         _hColorCtr;
    private int         _skinCtr;
    private UIButton    _hairPrev;
    private UIButton    _hairNext;
    private UIButton    _hairColorPrev;
    private UIButton    _hairColorNext;
    private UIButton    _skinPrev;
    private UIButton    _skinNext;

    protected UILabel             _title;
    protected UILabel             _stats;
    /// <summary>
    /// Selects the animator data: self00_m or self00_f, chosen by gender in _OnOpen.
    /// </summary>
    private string      _animId;
    protected UIButton                  _makeoverButton;
    protected Constants.ClosetMode         _mode;

    public ContainerClosetMenu()
    {

    }
    public override void _OnAwake()
    {
        _name               = transform.Find("Name").GetComponent<UILabel>();
        _desc               = transform.Find("Desc").GetComponent<UILabel>();
        _scrollview         = transform.Find("Scrollpane").GetComponent<UIScrollView>();
        _grid               = _scrollview.transform.Find("Grid").GetComponent<UIGrid>();
        _buttonOutfits      = new List<UIButton>();

        _skin               = transform.Find("GraphicCharacter").GetComponent<tk2dSprite>();
        _hair               = _skin.transform.Find("Hair").GetComponent<tk2dSprite>();
        _clothing           = _skin.transform.Find("Clothing").GetComponent<tk2dSprite>();
        // The preview stays hidden until _EnableGraphic runs during open, and _OnClose hides it
        // again.
        _skin.gameObject.SetActive(false);

        _title              = transform.Find("Accents/TitleBelt").GetComponent<UILabel>();
        _stats              = transform.Find("Accents/Desc").GetComponent<UILabel>();
        
        _animId             = "self00_m";
        _panelButtons       = transform.Find("Panel/Buttons");
        _hairPrev           = _panelButtons.Find("HairPrevArrow").GetComponent<UIButton>();
        EventDelegate.Add(_hairPrev.onClick,_OnHairPrevClick);
        _hairNext           = _panelButtons.Find("HairNextArrow").GetComponent<UIButton>();
        EventDelegate.Add(_hairNext.onClick,_OnHairNextClick);
        _hairColorPrev      = _panelButtons.Find("HColorPrevArrow").GetComponent<UIButton>();
        EventDelegate.Add(_hairColorPrev.onClick,_OnHColorPrevClick);
        _hairColorNext      = _panelButtons.Find("HColorNextArrow").GetComponent<UIButton>();
        EventDelegate.Add(_hairColorNext.onClick,_OnHColorNextClick);
        _skinPrev           = _panelButtons.Find("SkinPrevArrow").GetComponent<UIButton>();
        EventDelegate.Add(_skinPrev.onClick,_OnSkinPrevClick);
        _skinNext           = _panelButtons.Find("SkinNextArrow").GetComponent<UIButton>();
        EventDelegate.Add(_skinNext.onClick,_OnSkinNextClick);

        _makeoverButton     = _panelButtons.Find("MakeoverButton").GetComponent<UIButton>();
        // {0:n0} prints 50000 with group separators, e.g. "50,000"; the price here must match the
        // amount charged in _OnMakeover.
        _makeoverButton.transform.Find("Label").GetComponent<UILabel>().text = string.Format("Change Hairstyle for [B8F0FF]{0:n0}[-]G", 50000);
        EventDelegate.Add(_makeoverButton.onClick, _OnPurchaseMakeoverTry);

        _panelButtons.gameObject.SetActive(false);
        
    }
    void _EnableGraphic()
    {
        // Loads the player's saved look into the preview, replacing any unpurchased hair change or
        // try-on left from an earlier open.
        _skin.SetSprite(PlayerGlobals.Instance.GetSelfSkin ());
        _hair.SetSprite(PlayerGlobals.Instance.GetSelfHair());
        _hair.color = PlayerGlobals.Instance.GetSelfHairColor();       
        _clothing.SetSprite(PlayerGlobals.Instance.GetSelfClothing());
        _skin.gameObject.SetActive(true);
    }


    public void SetMode(Constants.ClosetMode newMode)
    {
        _mode = newMode;
    }

    public override void _OnOpen()
    {
        _name.text = string.Empty;
        _desc.text = string.Empty;
        // Gender 'f' picks self00_f; any other value falls back to self00_m.
        _animId = PlayerGlobals.Instance.GetPlayerGender()=='f' ? "self00_f" : "self00_m";

        // Old buttons are destroyed and the list cleared before rebuilding, so reopening never
        // duplicates entries.
        HelperGlobals.Instance.DestroyAllChildren(_grid.transform);

        _buttonOutfits.Clear();
        GameObject         obj;
        UIButton           btn;
        EventDelegate      evt;
        // If _mode is neither Owned nor Boutique, the list stays empty and no buttons are made.
        List<string> outfits = new List<string>();
        if(_mode == Constants.ClosetMode.Owned)
        {
            _title.text = "OWNED OUTFITS";
            outfits = HelperGlobals.Instance.CopyList<string>(PlayerGlobals.Instance.GetOwnedOutfits());
            _panelButtons.gameObject.SetActive(false);
            _stats.gameObject.SetActive(true);
        }
        else if (_mode == Constants.ClosetMode.Boutique)
        {
            _title.text = "TRY-ON CATALOG";
            outfits = HelperGlobals.Instance.CopyList<string>(DataGlobals.Instance.GetAllTheOutfits());
            _panelButtons.gameObject.SetActive(true);
            _stats.gameObject.SetActive(false);
        }
        foreach(string key in outfits)
        {
            // The handler is bound by method name through an NGUI EventDelegate, with the outfit
            // key as its first parameter; renaming either target method breaks the buttons.
            string method = "_OnOutfitIdClick";
            if(_mode == Constants.ClosetMode.Boutique)
            {
                method = "_OnOutfitIdTrialClick";
                // Boutique skips outfits the player already has and outfits whose unlock quest is
                // still locked.
                if(PlayerGlobals.Instance.DoesOutfitExist(key))
                {
                    continue;
                }
                if(!PlayerGlobals.Instance.IsQuestUnlocked(DataGlobals.Instance.GetDecorationData(key).unlock))
                {
                    continue;
                }
            }
            obj = NGUITools.AddChild(_grid.gameObject,OutfitButton);
            obj.transform.Find("Label").GetComponent<UILabel>().text = DataGlobals.Instance.GetDecorationData(key).name;
            obj.name = key;
            btn = obj.GetComponent<UIButton>();
            evt = new EventDelegate(this,method);
            evt.parameters[0].value = key;
            btn.onClick.Add(evt);
            _buttonOutfits.Add(btn);
        }
        _grid.repositionNow = true;
        AnimatorData animData = DataGlobals.Instance.GetAnimatorDataById(_animId);
        // The hair colour string is lowercased before the lookup in Constants.HairColors.
        _hairCtr                = animData.GetHair().IndexOf(PlayerGlobals.Instance.GetSelfHair());
        _hColorCtr              = Constants.HairColors.IndexOf(PlayerGlobals.Instance.GetSelfHairColorString().ToLower());
        _EnableGraphic();
        
        base._OnOpen();
    }

    private void _OnOutfitIdClick(string id) {
        // Owned clicks persist: the clothing is saved, hair alpha is updated for this outfit id,
        // and both the player graphic and the GUI outfit are refreshed. Trial clicks below only
        // swap the preview sprite.
        string outfitid = DataGlobals.Instance.GetDecorationData(id).GetOutfitId();
        _clothing.SetSprite(outfitid);

        PlayerGlobals.Instance.SetSelfClothing(outfitid);
        PlayerGlobals.Instance.UpdateHairAlpha(id);
        PlayerGlobals.Instance.UpdateSelfGraphic();
        GuiGlobals.Instance.UpdateCharacterOutfit();
    }

    private void _OnOutfitIdTrialClick(string id) {
        string outfitid = DataGlobals.Instance.GetDecorationData(id).GetOutfitId();
        _clothing.SetSprite(outfitid);
    }

    public override void _OnClose() {
        _skin.gameObject.SetActive(false);  
        GuiGlobals.Instance.UnpauseShop();
        base._OnClose();  
    }    
    
    void _UpdateGraphic()
    {
        AnimatorData animData = DataGlobals.Instance.GetAnimatorDataById(_animId);
        // Only the hair sprite and colour are applied. The arrow handlers wrap the counters, so
        // after any click they are valid indexes.
        _hair.spriteId = _hair.GetSpriteIdByName(animData.GetHairByIndex(_hairCtr));
        _hair.color = HelperGlobals.Instance.HexToColor(Constants.HairColors[_hColorCtr]);
    }


    protected void _OnMakeover()
    {
        // The confirmation dialog is dismissed first, so it goes away whether or not the gold can
        // be paid.
        _OnDontMakeover();
        // When SubtractGold returns false, the not-enough-money message is shown and no hair
        // setting is written.
        if(!PlayerGlobals.Instance.SubtractGold(50000L, false))
        {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
        }
        else
        {
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.LOVELY);
            AnimatorData animData = DataGlobals.Instance.GetAnimatorDataById(_animId);
            // A negative counter means the look was not found at open and no arrow was pressed
            // since; such a counter is skipped, so no -1 index is ever looked up.
            if(_hairCtr >= 0)
            {
                PlayerGlobals.Instance.SetSelfHair(animData.GetHairByIndex(_hairCtr));
            }
            if(_hColorCtr >= 0)
            {
                PlayerGlobals.Instance.SetSelfHairColor(HelperGlobals.Instance.HexToColor(Constants.HairColors[_hColorCtr]));
            }

            PlayerGlobals.Instance.UpdateSelfGraphic();
            GuiGlobals.Instance.UpdateCharacterOutfit();
        }
        
    }
    
    protected void _OnDontMakeover()
    {        
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty,false);
    }

    protected void _OnPurchaseMakeoverTry()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Format("Change Hairstyle for {0:n0} Gold?", 50000),true,_OnMakeover,_OnDontMakeover);
    }

    protected void _OnHairNextClick()
    {
        int n = DataGlobals.Instance.GetAnimatorDataById(_animId).GetHair().Count;
        // Wraps forward: with 5 styles, index 4 goes to 0, and a -1 from _OnOpen goes to 0.
        _hairCtr = (_hairCtr + 1) %n;        
        _UpdateGraphic();
    }
    
    protected void _OnHairPrevClick()
    {
        int n = DataGlobals.Instance.GetAnimatorDataById(_animId).GetHair().Count;
        // Wraps backward: index 0, or -1 from _OnOpen, becomes n-1, which is 4 with 5 styles.
        if(_hairCtr-1<0)
        {
            _hairCtr = n-1;
        }
        else
        {
            _hairCtr--;
        }
        _UpdateGraphic();
    }
    protected void _OnHColorNextClick()
    {
        int n = Constants.HairColors.Count;
        // Same forward wrap over the Constants.HairColors list.
        _hColorCtr = (_hColorCtr + 1) %n;        
        _UpdateGraphic();
    }
    
    protected void _OnHColorPrevClick()
    {
        int n = Constants.HairColors.Count;
        if(_hColorCtr-1<0)
        {
            _hColorCtr = n-1;
        }
        else
        {
            _hColorCtr--;
        }
        _UpdateGraphic();
    }

    protected void _OnSkinNextClick()
    {
        int n = DataGlobals.Instance.GetAnimatorDataById(_animId).GetSkin().Count;
        // _skinCtr is cycled over the skin list of the animator data, while _UpdateGraphic applies
        // only the hair sprite and colour.
        _skinCtr = (_skinCtr + 1) %n;        
        _UpdateGraphic();
    }
    
    protected void _OnSkinPrevClick()
    {
        int n = DataGlobals.Instance.GetAnimatorDataById(_animId).GetSkin().Count;
        if(_skinCtr-1<0)
        {
            _skinCtr = n-1;
        }
        else
        {
            _skinCtr--;
        }        
        _UpdateGraphic();
    }
}
