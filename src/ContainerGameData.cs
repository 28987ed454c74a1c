/*
 * Lists save files as clickable slot buttons, then writes to or loads the chosen slot. It also
 * offers a return to the start menu and a reload of the autosave. Open clears the grid and runs
 * either the load builder or the save builder. Each builder adds one slot per index until it meets
 * the first missing numbered file, so the list holds the existing saves plus one empty slot. A
 * click passes back the slot index, which is stored as the current save slot and then mapped to a
 * file path. Every builder and handler forms that path the same way, so a change to the folder or
 * file name must be made in all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ContainerGameData : BaseWindow
{
    /// <summary>
    /// Prefab cloned under the grid once for each slot button.
    /// </summary>
    public GameObject GameDataSlot;

    private UIScrollView _scrollView;
    private UIGrid _grid;
    /// <summary>
    /// Slot buttons made by the current builder, indexed by slot number.
    /// </summary>
    private List<ButtonGameSlot> _slots;
    /// <summary>
    /// Button found at Panel/BackButton. _OnStart wires its click to _OnBack, and it is shown in
    /// save mode and hidden in load mode.
    /// </summary>
    private UIButton _forceRestart;
    private UIButton _cancelButton;

    public void Open(Constants.GameData state)
    {
        // Old slot buttons are destroyed first, so reopening does not stack a second set on the
        // grid.
        HelperGlobals.Instance.DestroyAllChildren(_grid.transform);

        if (state == Constants.GameData.Save)
        {
            _OnOpenSave();
        }
        else
        {
            _OnOpenLoad();
        }

        // base._OnOpen calls BaseWindow's version directly, so this class's own _OnOpen override,
        // which hides the top panel and overlay, does not run from here.
        base._OnOpen();
    }

    private void _OnOpenLoad()
    {
        ButtonGameSlot slot;

        // Indices run from 0 to 20. Index 0 is the autosave and the rest are numbered saves. The
        // loop usually ends earlier, at the first missing numbered file.
        for (var i = 0; i < 21; i++)
        {
            var go = NGUITools.AddChild(_grid.gameObject, GameDataSlot);
            slot = go.GetComponent<ButtonGameSlot>();
            slot.Initialize(slot.gameObject.name, i, _OnLoadNumberedSlot);

            // Inserting at i makes _slots[i] the button just created, and the SetText calls below
            // read it through that index.
            _slots.Insert(i, slot);

            string saveDataFolderPath = string.Format("{0}/SaveData/", Application.dataPath);
            int steamId = HelperGlobals.Instance.GetSteamIdInt();

            // With Steam cloud enabled, saves live in a per-account subfolder, for example
            // {dataPath}/SaveData/{steamId}/_SaveFile_3. Otherwise they sit directly in
            // {dataPath}/SaveData/.
            if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
            {
                saveDataFolderPath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
            }

            string path = string.Format("{0}{1}{2}", saveDataFolderPath, "_SaveFile_", i);

            if (!File.Exists(path))
            {
                Debug.Log(path + " does not exist");

                // A missing autosave disables its button but the loop goes on, so numbered saves
                // are still listed.
                if (i == 0)
                {
                    _slots[i].SetText("No AutoSave Data", i);
                    _slots[i].GetComponent<UIButton>().isEnabled = false;
                }
                else
                {
                    // The first missing numbered file becomes a new-game slot and ends the list.
                    // Example: files 0, 1 and 2 exist and file 3 does not, so slots 0 to 3 show
                    // and slot 3 reads Start New Game.
                    _slots[i].SetText("Start New Game", i);
                    break;
                }
            }
            else
            {
                Debug.Log(path + " exists");

                if (i == 0)
                {
                    _slots[i].SetLargeText("Load AutoSave Data", i);
                }
                else
                {
                    _slots[i].SetLargeText("Load Save File", i);
                }
            }
        }

        // Resets the scroll position and asks the grid to lay out the new children.
        _scrollView.ResetPosition();
        _grid.repositionNow = true;

        // Hidden in load mode; _OnOpenSave shows it again.
        _forceRestart.gameObject.SetActive(false);
    }

    /// <summary>
    /// Handles a click in load mode. The index is stored as the current save slot before the
    /// branch, so it is set both when an existing file loads and when a missing file sends the
    /// player to character creation.
    /// </summary>
    protected void _OnLoadNumberedSlot(int index)
    {
        PlayerGlobals.Instance.SetSaveSlotNumber(index);

        int steamId = HelperGlobals.Instance.GetSteamIdInt();
        string saveDataFolderPath = string.Format("{0}/SaveData/", Application.dataPath);

        if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
        {
            saveDataFolderPath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }

        string path = string.Format("{0}{1}{2}", saveDataFolderPath, "_SaveFile_", index);

        if (File.Exists(path))
        {
            PlayerGlobals.Instance.LoadSaveData(path, index);
        }
        else
        {
            // No file exists at this index, so a new game starts and this window closes.
            GuiGlobals.Instance.ShowCharacterCreation();
            Close();
        }
    }

    /// <summary>
    /// Works like _OnLoadNumberedSlot, except that an existing file goes to LoadSaveDataSwitchEasy
    /// instead of LoadSaveData.
    /// </summary>
    protected void _OnLoadNumberedSlotSwitchEasy(int index)
    {
        PlayerGlobals.Instance.SetSaveSlotNumber(index);

        int steamId = HelperGlobals.Instance.GetSteamIdInt();
        string saveDataFolderPath = string.Format("{0}/SaveData/", Application.dataPath);

        if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
        {
            saveDataFolderPath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }

        string path = string.Format("{0}{1}{2}", saveDataFolderPath, "_SaveFile_", index);

        if (File.Exists(path))
        {
            PlayerGlobals.Instance.LoadSaveDataSwitchEasy(path, index);
        }
        else
        {
            GuiGlobals.Instance.ShowCharacterCreation();
            Close();
        }
    }

    private void _OnOpenSave()
    {
        ButtonGameSlot slot;

        // Indices run from 0 to 19, one fewer than the load list.
        for (int i = 0; i < 20; i++)
        {
            var go = NGUITools.AddChild(_grid.gameObject, GameDataSlot);
            slot = go.GetComponent<ButtonGameSlot>();
            slot.Initialize(slot.gameObject.name, i, _OnSaveNumberedSlot);

            _slots.Insert(i, slot);
            slot.HideBackButton();

            // The autosave slot is shown but disabled, so it cannot be picked as a save target
            // here.
            if (i == 0)
            {
                _slots[i].SetText("AutoSave Data", 0);
                _slots[i].GetComponent<UIButton>().isEnabled = false;
            }
            else
            {
                int steamId = HelperGlobals.Instance.GetSteamIdInt();
                string saveDataFolderPath = string.Format("{0}/SaveData/", Application.dataPath);

                if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
                {
                    saveDataFolderPath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
                }

                string path = string.Format("{0}{1}{2}", saveDataFolderPath, "_SaveFile_", i);

                if (!File.Exists(path))
                {
                    // The first missing numbered file is offered as a new save and ends the list.
                    // For example, with files 1 and 2 present the list shows slots 0, 1, 2 and New
                    // Save File 3.
                    _slots[i].SetLargeText(string.Format("New Save File {0}", i), i);

                    break;
                }
                else
                {
                    _slots[i].SetLargeText(string.Format("Save File {0}", i), i);
                }
            }
        }

        _scrollView.ResetPosition();
        _grid.repositionNow = true;

        _forceRestart.gameObject.SetActive(true);
    }

    /// <summary>
    /// Handles a click in save mode, storing the slot number before any save call. An existing
    /// numbered file asks for confirmation first. Index 0 or a missing file saves at once.
    /// </summary>
    protected void _OnSaveNumberedSlot(int index)
    {
        PlayerGlobals.Instance.SetSaveSlotNumber(index);
        int steamId = HelperGlobals.Instance.GetSteamIdInt();

        string saveDataFolderPath = string.Format("{0}/SaveData/", Application.dataPath);

        if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
        {
            saveDataFolderPath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }

        string path = string.Format("{0}{1}{2}", saveDataFolderPath, "_SaveFile_", index);

        if (File.Exists(path))
        {
            if (index == 0)
            {
                _OverwriteSave();
            }
            else
            {
                // The save runs only through the _OverwriteSave callback, if the player confirms.
                GuiGlobals.Instance.ShowSimpleOptionMessage("This will overwrite current saved data", true, _OverwriteSave, null);
            }
        }
        else
        {
            _SaveNewFile();
        }
    }

    /// <summary>
    /// Saves through PlayerGlobals, then leaves through _OnBack, which also restores the top panel
    /// and overlay.
    /// </summary>
    protected void _SaveNewFile()
    {
        PlayerGlobals.Instance.ForceSaveData();

        _OnBack();
    }

    /// <summary>
    /// Confirm target for overwriting; it performs the same save as a new file.
    /// </summary>
    protected void _OverwriteSave()
    {
        _SaveNewFile();
    }

    /// <summary>
    /// Looks up child components by path, so renaming Panel_DataButtons, Grid or Panel/BackButton
    /// in the prefab breaks this. _slots is created here, so Open must not run before _OnStart.
    /// </summary>
    public override void _OnStart()
    {
        _scrollView = transform.Find("Panel_DataButtons").GetComponent<UIScrollView>();
        _grid = _scrollView.transform.Find("Grid").GetComponent<UIGrid>();
        _slots = new List<ButtonGameSlot>();

        _forceRestart = transform.Find("Panel/BackButton").GetComponent<UIButton>();
        EventDelegate.Add(_forceRestart.onClick, _OnBack);

        base._OnStart();
    }

    /// <summary>
    /// Asks for confirmation, and ForceRestart runs only if the player accepts.
    /// </summary>
    public void OnClickMainMenu()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage("Unsaved changes will be lost\nGo to Main Menu?", true, ForceRestart, null);
    }

    /// <summary>
    /// Fades the music, waits one second, then restarts. WaitForSeconds uses scaled time, so a
    /// timeScale of 0 would hold it.
    /// </summary>
    IEnumerator _DelayRestart()
    {
        GuiGlobals.Instance.FadeCurrentMusic(0.75f);

        yield return new WaitForSeconds(1.0f);

        ForceRestart();
    }

    /// <summary>
    /// Passes ForceRestart to the game-over transition as its callback, so the restart happens when
    /// that transition calls back.
    /// </summary>
    public void DelayForceRestart()
    {
        GuiGlobals.Instance.FadeCurrentMusic(1.0f);
        GuiGlobals.Instance.ShowTransitionGameOver(ForceRestart);
    }

    /// <summary>
    /// Clears UI alpha and objects kept across scenes, then loads the Loading scene in single mode,
    /// which replaces all open scenes. Unity applies LoadScene on the next frame, so ShowStartMenu
    /// runs before the switch completes.
    /// </summary>
    public void ForceRestart()
    {
        GuiGlobals.Instance.ZeroAlpha();
        GuiGlobals.Instance.DestroyUndestroyables();

        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading", UnityEngine.SceneManagement.LoadSceneMode.Single);

        GuiGlobals.Instance.ShowStartMenu();
    }

    /// <summary>
    /// Unloads the Shop scene asynchronously, resets player state with Init, then loads slot 0. The
    /// unload may still be running when the load starts.
    /// </summary>
    public void ForceLoadAutosave()
    {
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Shop");
        PlayerGlobals.Instance.Init();
        _OnLoadNumberedSlot(0);
    }

    /// <summary>
    /// Same sequence, but it ends in the SwitchEasy load path.
    /// </summary>
    public void ForceLoadAutosaveSwitchEasy()
    {
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Shop");
        PlayerGlobals.Instance.Init();
        _OnLoadNumberedSlotSwitchEasy(0);
    }

    public override void _OnOpen()
    {
        base._OnOpen();
        GuiGlobals.Instance.HideTopPanel();
        GuiGlobals.Instance.ShowOverlayUI(false);
    }

    /// <summary>
    /// Restores what _OnOpen hides, before the base close logic runs.
    /// </summary>
    public override void _OnBack()
    {
        GuiGlobals.Instance.ShowTopPanel();
        GuiGlobals.Instance.ShowOverlayUI(true);
        base._OnBack();
    }

    /// <summary>
    /// Puts game speed back to normal whenever this window is disabled, whatever changed time while
    /// it was open.
    /// </summary>
    void OnDisable()
    {
        Time.timeScale = 1.0f;
    }
}
