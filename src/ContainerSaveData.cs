/*
 * Save-slot picker built from the children of a grid, where the first child is the autosave slot
 * and the rest are numbered slots. On each open it labels every numbered slot that has a
 * PlayerPrefs key "_SaveFile_" plus its number. Pressing a slot reads the slot number from the
 * last character of its name and asks before overwriting an existing save. It then saves through
 * PlayerGlobals and relabels the slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContainerSaveData : BaseWindow
{
    public GameObject GameDataSlot;

    private UIScrollView _scrollView;
    private UIGrid _grid;

    private List<ButtonGameSlot> _slots;

    public override void _OnOpen()
    {
        _slots = new List<ButtonGameSlot>();
        ButtonGameSlot btn;
        int i = 0;
        // Slot numbers come from child order, so child i must be the button for save slot i; _grid
        // is set in _OnStart, which must have run first.
        foreach (Transform child in _grid.transform)
        {
            btn = child.GetComponent<ButtonGameSlot>();
            btn.Initialize(btn.gameObject.name, new GenericCallback<string>(OnPressSlot));
            _slots.Insert(i, btn);
            if (i > 0) {
                string slot = "_SaveFile_" + i;
                if (PlayerPrefs.HasKey(slot))
                {
                    _slots[i].SetLargeText(string.Format("Save File {0}", i), i);
                }
            }
            i++;
        }
        _slots[0].SetLargeText("AutoSave Data", 0);
        // The autosave slot cannot be chosen by hand.
        _slots[0].GetComponent<UIButton>().isEnabled = false;
        
        base._OnOpen();
    }

    public override void _OnStart()
    {
        _scrollView = transform.Find("Panel_DataButtons").GetComponent<UIScrollView>();
        _grid = _scrollView.transform.Find("Grid").GetComponent<UIGrid>();


        base._OnStart();
    }

    protected void OnPressSlot(string id)
    {
        int nValue = 1;
        // Only the final character is parsed, so a name such as "Slot3" gives 3; if that character
        // is not a digit, TryParse yields 0 and the autosave branch runs.
        int.TryParse(id[id.Length -1].ToString(), out nValue);
        // Every slot above 0 is saved to the slot number that was pressed.
        if (nValue > 0)
        {
            string slot = "_SaveFile_" + nValue;
            if (PlayerPrefs.HasKey(slot))
            {
                GuiGlobals.Instance.ShowSimpleOptionMessage( "This will overwrite current saved data", true,
                new VoidCallback( () => _SaveData(string.Format("Save File {0}", nValue), nValue) ), null);
            }
            else
            {
                _SaveData(string.Format("Save File {0}", nValue), nValue);
            }
                
        } 
        else if (nValue == 0)
        {
            _SaveData("AutoSave Data", nValue);
        }
        else
        {
            _SaveData(string.Format("Save File {0}", nValue), nValue);
        }
    }
    
    public void _SaveData(string msg, int nValue)
    {
        PlayerGlobals.Instance.SetSaveSlotNumber(nValue);

        PlayerGlobals.Instance.ForceSaveData();
        // nValue indexes _slots directly, so it must be lower than the number of grid children.
        _slots[nValue].SetLargeText(msg, nValue);
        Close();
    }

    public void _SaveData1()
    {
        _SaveData("Save File 1", 1);
    }
}
