/*
 * Shows one saved-game slot as a button, either as a text-only empty state or with the save's
 * name, date and layered character sprites. Awake finds child widgets by name and wires both
 * buttons, so the other methods rely on it having run. A caller picks an Initialize overload to
 * set the id, index and callback, then fills the slot with SetEmpty, SetText or SetLargeText.
 */
using UnityEngine;

public class ButtonGameSlot : MonoBehaviour
{
    private string _id;
    private UILabel _labels;
    private UILabel _name;
    private UILabel _date;
    
    private UILabel _empty;

    private tk2dSprite _skinSprite;
    private tk2dSprite _hairSprite;
    private tk2dSprite _clothingSprite;

    private UIButton _button;
    private UIButton _backButton;

    /// <summary>
    /// -1 means the numbered Initialize was never called, and it is still the value passed to
    /// ForceDeleteFile in that case.
    /// </summary>
    private int _index = -1;

    private GenericCallback<string> _pressCallback;
    private GenericCallback<int> _pressNumberedCallback;

    private void Awake()
    {
        // Every child path must exist with the named component, or Find returns null and the
        // chained GetComponent throws.
        _labels = transform.Find("Labels").GetComponent<UILabel>();
        _name = _labels.transform.Find("Name").GetComponent<UILabel>();
        _date = _labels.transform.Find("Date").GetComponent<UILabel>();
        _empty = transform.Find("LabelEmpty").GetComponent<UILabel>();

        _skinSprite = transform.Find("Character").GetComponent<tk2dSprite>();
        _hairSprite = _skinSprite.transform.Find("Hair").GetComponent<tk2dSprite>();
        _clothingSprite = _skinSprite.transform.Find("Clothing").GetComponent<tk2dSprite>();
        
        _button = transform.GetComponent<UIButton>();
        EventDelegate.Add(_button.onClick, _OnClick);

        _backButton = transform.Find("BackButton").GetComponent<UIButton>();
        EventDelegate.Add(_backButton.onClick, _OnDeleteClick);
    }

    private void Start()
    {

    }

    public void SetEmpty()
    {
        _labels.gameObject.SetActive(false);
        _skinSprite.gameObject.SetActive(false);
        _empty.gameObject.SetActive(true);
        _backButton.gameObject.SetActive(false);
    }

    public void SetSavedData(int n)
    {

    }

    public void HideBackButton()
    {
        _backButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// This overload leaves _pressNumberedCallback alone, so a numbered callback set earlier still
    /// takes the clicks.
    /// </summary>
    public void Initialize(string id, GenericCallback<string> pressCallback = null)
    {
        _id = id;
        _pressCallback = pressCallback;
    }

    public void Initialize(string id, int index, GenericCallback<int> pressCallback = null)
    {
        _id = id;
        _index = index;
        _pressNumberedCallback = pressCallback;
    }

    public void SetText(string msg, int saveNum)
    {
        _empty.text = msg;
        _labels.gameObject.SetActive(false);
        _skinSprite.gameObject.SetActive(false);
        _empty.gameObject.SetActive(true);
        _backButton.gameObject.SetActive(false);
    }

    public void SetLargeText(string msg, int saveNum)
    {
        var saveData = PlayerGlobals.Instance.BorrowSavedData(saveNum);
        // A null save shows msg in the empty label, the same way SetText does.
        if (saveData == null)
        {
            _empty.text = msg;
            _labels.gameObject.SetActive(false);
            _skinSprite.gameObject.SetActive(false);
            _empty.gameObject.SetActive(true);
            _backButton.gameObject.SetActive(false);
            return;
        }

        // For saveNum of 20 or more the method returns here and leaves the slot's widgets as they
        // were.
        if(saveNum >= 20)
        {
            return;
        }
     
        _labels.text = string.Format("[ffed00]{0}[-]", msg);
        _name.text = saveData.Name;
        _date.text = saveData.Date;
        
        _skinSprite.SetSprite(saveData.Skin);
        _clothingSprite.SetSprite(saveData.Clothing);
        _hairSprite.SetSprite(saveData.Hair);

        var color = HelperGlobals.Instance.HexToColor(saveData.HairColor);

        string outfit = DataGlobals.Instance.FindOutfitIdBySprite(saveData.Clothing);
        // When the outfit hides hair, the alpha is set to 0 instead of disabling the sprite, so
        // the save's hair colour is still applied.
        if(DataGlobals.Instance.GetDecorationData(outfit).HideHair())
        {
            _hairSprite.color = new Color32(color.r, color.g, color.b, 0);
        }
        else
        {
            _hairSprite.color = new Color32(color.r, color.g, color.b, 255);
        }
             
        // Only the empty paths hide the back button, so here it keeps whatever visibility it had
        // before.
        _labels.gameObject.SetActive(true);
        _skinSprite.gameObject.SetActive(true);
        _empty.gameObject.SetActive(false);
    }

    private void OnPress(bool isPressed)
    {
    }

    private void _OnClick()
    {
        // The numbered callback takes priority over the string one, and with neither set the click
        // falls back to HideGameFiles.
        if (_pressNumberedCallback != null)
        {
            _pressNumberedCallback(_index);
        }
        else if (_pressCallback != null)
        {
            _pressCallback(_id);
        }
        else
        {
            GuiGlobals.Instance.HideGameFiles();
        }
    }

    private void _OnDeleteClick()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage("Are you sure you want to delete this file?", true, _ReallyDelete, _DontDelete);
        
    }

    private void _ReallyDelete()
    {
        // Sends the cancel path's empty, callback-free message before deleting the save at _index.
        _DontDelete();
        PlayerGlobals.Instance.ForceDeleteFile(_index);
    }

    private void _DontDelete()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty, false, null, null);

    }

}
