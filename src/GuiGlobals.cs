/*
 * Drives the game's whole user interface through one lazily created Instance. Init binds the UI
 * camera, the extra camera and the music object, and _Initialize then finds every panel and
 * container by its child name. The shop's WorldController is bound separately, each time
 * StartShop, StartEndingScene or StartDecorationContest finds the "/World" object. Most public
 * methods forward to one of those components, so world calls need a started world and GUI calls
 * need Init to have run. Shared state covers the stack of open popup windows, the setup and pause
 * flags, the menu mode and the fixture id being built, while calendar helpers map days to events
 * for the day-end, payment and ending flows.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuiGlobals {
    
    // Singletony things
    private Transform _cameraTransform;
    /// <summary>
    /// Taken from the UI camera transform in Init. _Initialize searches for every container under
    /// that transform, so it must be the UI camera with those named children, and its parent must
    /// carry the PersistentController.
    /// </summary>
    private Camera _camera;
    private Camera _extraCamera;
    /// <summary>
    /// Reached through the UI camera's parent. Overlay, right-click, daytime and event-evaluation
    /// queries go through it; a few callers check it for null, but most assume Init has run.
    /// </summary>
    private PersistentController _persistentController;
    /// <summary>
    /// Not assigned by Init: it is looked up from the "/World" object when a shop, ending or
    /// contest scene starts. IsWorldStarted only tests it for null, and most world calls use it
    /// without any check.
    /// </summary>
    private WorldController _worldController;
    private NetworkController _networkController;
    
    /// <summary>
    /// Set to true only as the last step of _Initialize, so it stays false if any container lookup
    /// throws.
    /// </summary>
    private bool _isGuiInit = false;
    /// <summary>
    /// Records the last PauseShop or successful UnpauseShop. IsPaused reports it only while a world
    /// exists.
    /// </summary>
    private bool _isPaused = false;
    /// <summary>
    /// True while the shop is in its setup phase or suspended for a script. UnpauseShop refuses
    /// while it is set, which is why StartWorld clears it before unpausing.
    /// </summary>
    private bool _isSetup = false;
    /// <summary>
    /// Holds BaseWindow entries, with the most recently added window on top. It is created in
    /// _Initialize, so the helpers that null-check it return early before Init.
    /// </summary>
    private Stack _windows;
    
    // Panels and Containers
    private PanelTopMenu _panelTopMenu;
    private PanelBottomMenu _panelBottomMenu;

    private ContainerStartMenu _containerStartMenu;
    private ContainerMapScroll _containerWorldMap;
    private ContainerGameData _containerGameData;
    private ContainerCreateCharacter _containerCreateCharacter;
    
    private ContainerBuildOverlap _containerBuildOverlap;
    private ContainerBuildMenu _containerBuildMenu;
    private ContainerSelectItemMenu _containerSellablesMenu;
    private ContainerSelectCraftMenu _containerCraftablesMenu;
    private ContainerActionMenu _containerActionMenu;
    private ContainerCraftingMenu _containerCraftingMenu;
    private ContainerMerchantMenu _containerMerchantMenu;
    private ContainerDecorateMenu _containerDecorateMenu;
    private ContainerTrainingMenu _containerTrainingMenu;
    private ContainerClosetMenu _containerClosetMenu;
    private ContainerCollectionsPane _containerCollectionsPane;
    private ContainerUpgrade _containerUpgrade;
    private ContainerDayEnd _containerDayEnd;
    private ContainerFurnishMenu _containerFurnishMenu;
    private ContainerBankMenu _containerBankMenu;
    private ContainerSelectWorld _containerSelectWorld;
    private ContainerSelectManager _containerSelectManager;
    private ContainerBulkBinInventory _containerBinInventory;
    
    private ContainerSimpleMessage _containerSimpleMessage;
    private ContainerSimpleOptionMessage _containerSimpleOptionMessage;
    private ContainerMissionOptionMessage _containerMissionOptionMessage;
    private ContainerEndingOptionMessage _containerEndingOptionMessage;
    private ContainerMissionMessage _containerMissionMessage;
    private ContainerLessSimpleMessage _containerLessSimpleMessage;
    private ContainerSimpleToggleMessage _containerSimpleToggleMessage;
    private ContainerMessageOverlay _containerMessageOverlay;
    private ContainerInputMessage _containerInputMessage;
    private ContainerReveal _containerReveal;
    private ContainerTooltip _containerTooltip;
    
    private ContainerPuzzleMenu _containerPuzzleMenu;
    private ContainerPuzzleUI _containerPuzzleUI;
    
    private ButtonExtraTooltip _buttonTooltip;
    private StoryTextTooltip _storyTooltip;
    
    private Gui2DCamera _container2DUI;
    
    private MusicController _musicController;
    
    // Other Variables
    private bool _isSoundOn = true;
    /// <summary>
    /// The option flags all start on. Their setters store the value first and then forward it to
    /// the music controller when there is one.
    /// </summary>
    private bool _isMusicOn = true;
    private bool _isFullscreen = true;
    private bool _isTutorialOn = true;
    
    /// <summary>
    /// The current menu mode, where None means free play. Build, Contest, Polish and Upgrade are
    /// set by the flows below, and the pause and action checks read the mode.
    /// </summary>
    private Constants.MenuButton _mode = Constants.MenuButton.None;
    
    /// <summary>
    /// Id of the fixture chosen for building. CreateNewFixture sets it before the world creates the
    /// fixture, and validation and refunds read it, so it must be set when
    /// DestroyBuildingInProgress runs.
    /// </summary>
    private string _currentBuildId;
    
    /// <summary>
    /// Defaults to true; only the two accessors below read or change it.
    /// </summary>
    private bool _steamInit = true;
    
    private static GuiGlobals instance = null;
    /// <summary>
    /// The first read creates the object and stores it in a static field, so every later caller
    /// gets the same instance; nothing in this class resets it.
    /// </summary>
    public static GuiGlobals Instance {
        get {
			if (instance == null) {
				instance = new GuiGlobals();
			}
			return instance;
		}
    }

    #region init functions
    public void SetSteamInit(bool b) { _steamInit = b; }
    public bool GetSteamInit() { return _steamInit; }
    
    /// <summary>
    /// The fields are assigned before _Initialize because that method searches under
    /// _cameraTransform and _extraCamera. GetComponent returns null for a missing component, so a
    /// missing component on the parent or the music object leaves that field null instead of
    /// throwing here.
    /// </summary>
    public void Init(Transform camera, Camera extraCamera, Transform musicObject) {
        _cameraTransform = camera;
        _camera = _cameraTransform.GetComponent<Camera>();
        _persistentController = _cameraTransform.parent.GetComponent<PersistentController>();
        _extraCamera = extraCamera;
        _container2DUI = _extraCamera.transform.GetComponent<Gui2DCamera>();
        _musicController = musicObject.GetComponent<MusicController>();
        
        _Initialize();
    }
    
    /// <summary>
    /// Each lookup chains Find and GetComponent, so a renamed or missing child makes Find return
    /// null and the chain throw, which leaves later containers unset. The windows stack is
    /// recreated here, so a second Init forgets which windows were stacked.
    /// </summary>
    private void _Initialize() {
        _windows = new Stack();
        
        // Containers are grouped by the parent they sit under. Transform.Find matches the child
        // name exactly, so these strings must match the scene hierarchy.
        Transform topContainer = _cameraTransform.Find("Container_Top");
        _panelTopMenu = topContainer.Find("PanelTopMenu").GetComponent<PanelTopMenu>();
        
        Transform middleContainer = _cameraTransform.Find("Container_Menu");
        _containerStartMenu = middleContainer.Find("Container_Start").GetComponent<ContainerStartMenu>();
        _containerWorldMap = middleContainer.Find("Container_Map").GetComponent<ContainerMapScroll>();
        _containerGameData = middleContainer.Find("Container_GameData").GetComponent<ContainerGameData>();
        _containerCreateCharacter = middleContainer.Find("Container_CreateCharacter").GetComponent<ContainerCreateCharacter>();
        
        Transform bottomContainer = _cameraTransform.Find("Container_Bottom");
        _panelBottomMenu = bottomContainer.Find("PanelBottomMenu").GetComponent<PanelBottomMenu>();
        _containerBuildOverlap = bottomContainer.Find("ContainerBuildOverlap").GetComponent<ContainerBuildOverlap>();
        _containerPuzzleMenu = bottomContainer.Find("ContainerPuzzleMenu").GetComponent<ContainerPuzzleMenu>();
        
        Transform containerCenter = _cameraTransform.Find("Container_Center");
        _containerBuildMenu = containerCenter.Find("Container_BuildMenu").GetComponent<ContainerBuildMenu>();
        _containerActionMenu = containerCenter.Find("Container_ActionMenu").GetComponent<ContainerActionMenu>();
        _containerSellablesMenu = containerCenter.Find("Container_SelectItemMenu").GetComponent<ContainerSelectItemMenu>();
        _containerCraftablesMenu = containerCenter.Find("Container_SelectCraftMenu").GetComponent<ContainerSelectCraftMenu>();
        _containerCraftingMenu = containerCenter.Find("Container_CraftingMenu").GetComponent<ContainerCraftingMenu>();
        _containerMerchantMenu = containerCenter.Find("Container_MerchantMenu").GetComponent<ContainerMerchantMenu>();
        _containerDecorateMenu = containerCenter.Find("Container_DecorateMenu").GetComponent<ContainerDecorateMenu>();
        _containerTrainingMenu = containerCenter.Find("Container_TrainingMenu").GetComponent<ContainerTrainingMenu>();
        _containerClosetMenu = containerCenter.Find("Container_Trunk").GetComponent<ContainerClosetMenu>();
        _containerFurnishMenu = containerCenter.Find("Container_FurnishMenu").GetComponent<ContainerFurnishMenu>();
        _containerBankMenu = containerCenter.Find("Container_BankMenu").GetComponent<ContainerBankMenu>();
        _containerSelectManager = containerCenter.Find("Container_SelectManager").GetComponent<ContainerSelectManager>();
        _containerBinInventory = containerCenter.Find("Container_BulkBinInventory").GetComponent<ContainerBulkBinInventory>();
        
        _containerCollectionsPane = containerCenter.Find("Container_CollectionsPane").GetComponent<ContainerCollectionsPane>();
        _containerUpgrade = containerCenter.Find("Container_Upgrade").GetComponent<ContainerUpgrade>();
        _containerPuzzleUI = containerCenter.Find("Container_PuzzleUI").GetComponent<ContainerPuzzleUI>();
        
        Transform containerFront = _cameraTransform.Find("Container_Front");
        _containerSimpleMessage = containerFront.Find("Container_SimpleMessage").GetComponent<ContainerSimpleMessage>();
        _containerSimpleOptionMessage = containerFront.Find("Container_SimpleOptionMessage").GetComponent<ContainerSimpleOptionMessage>();
        _containerMissionOptionMessage = containerFront.Find("Container_MissionOptionMessage").GetComponent<ContainerMissionOptionMessage>();
        _containerEndingOptionMessage = containerFront.Find("Container_EndingOptionMessage").GetComponent<ContainerEndingOptionMessage>();
        _containerMissionMessage = containerFront.Find("Container_MissionMessage").GetComponent<ContainerMissionMessage>();
        _containerLessSimpleMessage = containerFront.Find("Container_LessSimpleMessage").GetComponent<ContainerLessSimpleMessage>();
        _containerSimpleToggleMessage = containerFront.Find("Container_SimpleToggleMessage").GetComponent<ContainerSimpleToggleMessage>();
        _containerMessageOverlay = containerFront.Find("Container_MessageOverlay").GetComponent<ContainerMessageOverlay>();
        _containerInputMessage = containerFront.Find("Container_SimpleInputMessage").GetComponent<ContainerInputMessage>();
        _containerSelectWorld = containerFront.Find("Container_SelectWorld").GetComponent<ContainerSelectWorld>();
        _containerReveal = containerFront.Find("Container_Reveal").GetComponent<ContainerReveal>();
        _containerDayEnd = containerFront.Find("Container_DayEnd").GetComponent<ContainerDayEnd>();
        
        _containerTooltip = containerFront.Find("Container_Tooltip").GetComponent<ContainerTooltip>();
        
        // The two tooltips live under the extra camera, not the UI camera, which is why Init must
        // receive that camera.
        Transform extraCameraTransform = _extraCamera.transform;
        _buttonTooltip = extraCameraTransform.Find("Tooltip").GetComponent<ButtonExtraTooltip>();
        _storyTooltip = extraCameraTransform.Find("StoryText").GetComponent<StoryTextTooltip>();
        
        Debug.Log("*********GUI Initialized*********");
        
        // Set last so that IsGuiInit turns true only after every lookup above has succeeded.
        _isGuiInit = true;
    }
    
    public bool IsGuiInit() { return _isGuiInit; }
    #endregion
    
    /// <summary>
    /// Closes the start menu and the bottom panel. StartPuzzle and every world suspension call it,
    /// so all of those flows hide these two.
    /// </summary>
    public void HideUIForPuzzle() {
        _containerStartMenu.Close();
        _panelBottomMenu.Close();
    }
    
    public void ShowEscapeButton(bool show = true) {
        _containerPuzzleUI.ShowEscapeButton(show);
    }
    
    public void ShowTameButton(bool show = true) {
        _containerPuzzleUI.ShowTameButton(show);
    }
    
    public void ShowEndEarlyTutorial() {
        _panelBottomMenu.EndEarlyTutorial();
    }
    
    /// <summary>
    /// Besides disabling the bottom-bar button, this enters setup and pauses the shop. UnpauseShop
    /// then keeps refusing until something clears _isSetup, such as StartWorld.
    /// </summary>
    public void DisableWorldMapButton() {
        _panelBottomMenu.DisableWorldMapButton();
        _isSetup = true;
        PauseShop();
    }
    
    #region manage windows in the stack
    public Transform GetUICameraTransform() {
        return _cameraTransform;
    }
    
    public Camera GetUICamera() {
        return _camera;
    }
    
    public Camera GetExtraCamera() {
        return _extraCamera;
    }
    
    /// <summary>
    /// Duplicates are ignored, so re-showing a window that is already stacked leaves it at its old
    /// position instead of moving it to the top. Called before Init it throws, because _windows is
    /// still null.
    /// </summary>
    public void AddToStack(BaseWindow newWin) {
        if (!_windows.Contains(newWin)) {
            _windows.Push(newWin);
        }
    }
    
    /// <summary>
    /// Pops windows into a temporary stack until the target is found, closes it, then pushes the
    /// popped windows back in their original order. For A, B, C with C on top, removing B pops C,
    /// finds and closes B, and restores A, C. If the window is absent, the stack is drained and
    /// rebuilt unchanged, nothing is closed, and the result is false.
    /// </summary>
    public bool RemoveFromStack(BaseWindow win) {
        if (_windows == null) {
            return false;
        }
        bool foundWin = false;
        // Loop until found or the win is closed or stack is empty
        Stack tmpStack = new Stack();
        BaseWindow me = null;
        
        while (_windows.Count > 0) {
            me = (BaseWindow)_windows.Pop();
            if (me == win) {
                me.Close();
                foundWin = true;
                break;
            }
            tmpStack.Push(me);
        }
        
        while (tmpStack.Count > 0) {
            me = (BaseWindow)tmpStack.Pop();
            _windows.Push(me);
        }
        
        return foundWin;
    }
    
    /// <summary>
    /// Empties the stack but closes only entries that are still active; hidden entries are simply
    /// dropped. The tooltip is force-hidden afterwards even though it never goes on the stack.
    /// </summary>
    public void CloseAllWindows() {
        if (_windows == null) {
            return;
        }
        while (_windows.Count > 0) {
            BaseWindow me = (BaseWindow)_windows.Pop();
            if (me != null && me.gameObject.activeSelf) {
                me.Close();
            }
        }
        if (_containerTooltip != null) {
            _containerTooltip.ForceHide();
        }
    }
    
    /// <summary>
    /// Counts stacked windows only. Menus opened without AddToStack, such as the build or crafting
    /// menus, are not included.
    /// </summary>
    public int GetNumOpenWindows() {
        if (_windows == null) {
            return 0;
        }
        return _windows.Count;
    }
    #endregion
    
    #region top panel & money
    /// <summary>
    /// Hides the bottom panel, the top panel and the overlay before opening the start menu. Only
    /// the bottom panel is null-checked, so the top panel must already be bound.
    /// </summary>
    public void ShowStartMenu() {
        if (_panelBottomMenu != null) {
            _panelBottomMenu.Close();
        }
        this.HideTopPanel();
        this.ShowOverlayUI(false);
        _containerStartMenu.Open();
    }
    
    // safe loading for irregular times
    public void OpenLoadData() {
        this.HideTopPanel();
        this.ShowOverlayUI(false);
        _containerGameData.Open(Constants.GameData.Load);
    }
    
    /// <summary>
    /// Works like OpenLoadData but opens the data screen in save mode; HideGameFiles undoes the
    /// panel and overlay changes.
    /// </summary>
    public void OpenSaveData() {
        this.HideTopPanel();
        this.ShowOverlayUI(false);
        _containerGameData.Open(Constants.GameData.Save);
    }
    
    /// <summary>
    /// Shows the top panel and overlay again unconditionally, whatever state they were in before
    /// the data screen opened.
    /// </summary>
    public void HideGameFiles() {
        _containerGameData.Close();
        this.ShowTopPanel();
        this.ShowOverlayUI(true);
    }
    
    public void ShowTopPanel() {
        _panelTopMenu.gameObject.SetActive(true);
    }
    
    public void HideTopPanel() {
        _panelTopMenu.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Passes RestartGame as the close callback, so dismissing the message forces a restart through
    /// the game data container.
    /// </summary>
    public void RestartGameDemo() {
        Instance.ShowSimpleMessage(string.Format("[00ff99]THANKS FOR PLAYING![-]\n\nYou've reached the end of the demo. Your participation is greatly appreciated! Please send comments/suggestions/bugs to [E68F8F]contact@studio.example[-] :)"), true, RestartGame);
    }
    
    /// <summary>
    /// RestartGameFromGameOver and RestartGame both call ForceRestart at once; this method goes
    /// through the container's DelayForceRestart instead.
    /// </summary>
    public void DelayForceRestart() {
        _containerGameData.DelayForceRestart();
    }
    
    public void RestartGameFromGameOver() {
        _containerGameData.ForceRestart();
    }
    
    public void RestartGame() {
        _containerGameData.ForceRestart();
    }
    
    /// <summary>
    /// Windows are closed first so their Close logic runs while the persistent objects still exist.
    /// After that, the persistent controller and the 2D UI camera destroy themselves.
    /// </summary>
    public void DestroyUndestroyables() {
        CloseAllWindows();
        _persistentController.DestroyYoSelf();
        _container2DUI.DestroyYoSelf();
    }
    
    public void StartKillTimer() {
        _persistentController.StartKillTimer();
    }
    
    /// <summary>
    /// StopWorld runs first, so the shop is in setup and paused before the autosave loads.
    /// StopWorld uses the world controller, so a world must already be started.
    /// </summary>
    public void ForceLoadAutosave() {
        StopWorld(false, true);
        _containerGameData.ForceLoadAutosave();
    }
    
    public void ForceLoadAutosaveSwitchEasy() {
        StopWorld(false, true);
        _containerGameData.ForceLoadAutosaveSwitchEasy();
    }
    
    public void ShowCharacterCreation() {
        _panelBottomMenu.Close();
        _containerCreateCharacter.Open();
    }
    #endregion
    
    #region world map management
    // Minimap Nav - called from PanelBottomMenu
    public void ShowWorldMap() {
        // skip the shop module
        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest)) {
            // The chapter jump happens before the map opens, and the rest of the method still runs
            // after it.
            PlayerGlobals.Instance.GoToChapter(4);
        }
        
        // Stacked windows close before the map opens so that no popup stays over it. The top panel
        // and overlay are then shown together with the map.
        CloseAllWindows();
        _panelBottomMenu.Close();
        _containerWorldMap.Open();
        ShowTopPanel();
        ShowOverlayUI(true);
        
        instance.PlayMusic(Constants.Music.MENU);
        
        // The boolean result is discarded here; only the persistent controller's side effects
        // matter.
        CheckPreemptiveExit();
        
        // On Monday with no affinity event key, mission options are offered. Because the key is
        // null, ShowMissionOptionMessage shows them only once affinity_crystal_info is unlocked.
        // On Monday with a key, the event is moved instead, and on Friday with a key it is
        // evaluated. Other days do nothing here.
        if (PlayerGlobals.Instance.IsItMonday()) {
            if (PlayerGlobals.Instance.GetAffinityEventKey() == null) {
                ShowMissionOptionMessage(true);
            } else {
                PlayerGlobals.Instance.MoveAffinityEventAndText();
            }
        } else if (PlayerGlobals.Instance.IsItFriday() && PlayerGlobals.Instance.GetAffinityEventKey() != null) {
            PlayerGlobals.Instance.EvaluateAffinityEvent();
        }
        
        // On a decoration contest's day the map offers the choice of the storefront that enters it.
        EventStruct todaysEvent = GetTodaysEvent();
        if (todaysEvent != null && todaysEvent.EventType == Constants.EventCategory.Decoration) {
            ShowWorldSelectionMessage();
        }
    }
    
    public void DarkestPlz() {
        _worldController.DarkestPlz();
    }
    
    public bool CheckPreemptiveExit() {
        return _persistentController.CheckPreemptiveExit();
    }
    
    public void HideWorldMap() {
        _containerWorldMap.Close();
    }
    
    /// <summary>
    /// Returns false before Init as well as while the map is hidden, so it can be called at any
    /// time.
    /// </summary>
    public bool IsOnWorldMap() {
        if (_containerWorldMap == null) {
            return false;
        }
        return _containerWorldMap.gameObject.activeSelf;
    }
    
    public string GetShopName() {
        return _containerWorldMap.GetShopName();
    }
    
    public void UpdatePrepareBuffText() {
        _containerWorldMap.UpdatePrepareBuffText();
    }
    
    public void UpdatePrepareBeltText() {
        _containerWorldMap.UpdatePrepareBeltText();
    }
    
    public void AddCompanion(string id) {
        _containerWorldMap.AddCompanion(id);
    }
    
    // Town Nav - called from ContainerMapScroll
    public void CloseTownPanel() {
        // Null-checked, so the call does nothing before Init.
        if (_containerWorldMap != null) {
            _containerWorldMap.CloseTownPanel();
        }
    }
    #endregion
    
    // Called from ContainerCutscene after cutscene is over
    public void ShowSetupPhase() {
        // Forwards only when a world controller is bound. StopWorld reaches this when no
        // transition is requested and showsetup is true.
        if (IsWorldStarted()) {
            _panelTopMenu.ShowSetupPhase();
        }
    }
    
    /// <summary>
    /// Unlike ShowSetupPhase it does not check for a world. StartWorld calls it while switching the
    /// top panel to selling.
    /// </summary>
    public void ShowSellPhase() {
        _panelTopMenu.ShowSellPhase();
    }
    
    #region update labels
    // update the money
    public void UpdateGold(long n, int change) {
        _panelTopMenu.SetGold(n, change);
    }
    
    public void UpdateOwed(int n) {
        _panelTopMenu.SetOwed(n);
    }
    
    public void UpdateOwed(string s) {
        _panelTopMenu.SetOwed(s);
    }
    
    /// <summary>
    /// Returns empty text before Init; otherwise it returns whatever the top panel produces.
    /// </summary>
    public string UpdateDateDisplay() {
        if (_panelTopMenu == null) {
            return string.Empty;
        }
        return _panelTopMenu.UpdateDateDisplay();
    }
    
    /// <summary>
    /// Both parameters are ignored and the result is always false.
    /// </summary>
    public bool UpdateReviews(int nLevel, bool bShow = true) {
        return false;
    }
    
    public bool UpdateSpecialButtons(Constants.UnlockId uId) {
        return _panelTopMenu.UpdateSpecialButtons(uId);
    }
    
    /// <summary>
    /// The result tells only whether the top panel existed. CheckDayEvents calls this with an empty
    /// message to clear the event label and also uses the result as a gate for rolling a new
    /// special event.
    /// </summary>
    public bool UpdateSpecialEvent(string msg, bool show) {
        if (_panelTopMenu != null) {
            _panelTopMenu.SetEvent(msg, show);
            return true;
        }
        return false;
    }
    
    public bool IsEventEvaluated() {
        return _persistentController.IsEventEvaluated();
    }
    
    /// <summary>
    /// When the persistent controller is missing, this logs an error and falls back to 1.0.
    /// </summary>
    public float GetDaytimePercent() {
        if (_persistentController != null) {
            return _persistentController.GetDaytimePercent();
        }
        HelperGlobals.Instance.SendMessage("Persistent Controller is NULL!", Constants.DebugType.Error);
        return 1.0f;
    }
    #endregion
    
    
    
    // Shop Management
    public void KillShopScene() {
        // A transition still running is dropped: its callback (the next day's ClearCharacters) would find the shop destroyed.
        ZeroAlpha();
        // The world controller must be bound. The field is not cleared here, so IsWorldStarted
        // keeps returning true until that component's object is destroyed.
        _worldController.ExitShopModule();
    }
    
    /// <summary>
    /// Null-checked, unlike KillShopScene, so it does nothing when no shop was started.
    /// </summary>
    public void DestroyShopDontSave() {
        if (_worldController != null) {
            _worldController.DestroyShopDontSave();
        }
    }
    
    // Start Scene Stuff
    public void SpeakChild(Constants.Emotions emo, string msg) {
        _worldController.SpeakChild(emo, msg);
    }

    /// <summary>
    /// Entering a cutscene only hides the overlay. Leaving one also resets the mode to None and
    /// hides the story tooltip, so Contest or Build mode ends along with the cutscene.
    /// </summary>
    public void SetCutsceneMode(bool b) {
        if (!b) {
            SetMode(Constants.MenuButton.None);
            _storyTooltip.Hide();
        }
        ShowOverlayUI(!b);
    }

    public void ShowOverlayUI(bool b) {
        _persistentController.ShowUI(b);
    }

    public void SetEvaluatedEvent(bool b = true) {
        _persistentController.SetEvaluatedEvent(b);
    }

    #region Popup menus
    public void ShowBuildRightClick(ShelfObject shelf, ShelfItemObject shelfItem, PointInt clickPos, bool b = true) {
        _persistentController.ShowBuildRightClick(shelf, shelfItem, clickPos, b);
    }
    
    public OverlayController GetOverlayScript() {
        return _persistentController.GetOverlayControllerScript();
    }
    
    /// <summary>
    /// Forwards only while a world exists and the shop is in setup, so the bin menu cannot open
    /// during selling.
    /// </summary>
    public void ShowBulkBinMenu(bool b = true) {
        if (_worldController != null && IsSetupMode()) {
            _persistentController.ShowBulkBinMenu(b);
        }
    }
    #endregion
    
    #region bulk bin functions
    public void AnimateBin(string msg) {
        _worldController.AnimateBin(msg);
    }
    #endregion
    
    // Camera Stuff
    public tk2dCamera Get2dCamera() {
        return _worldController.Get2dCamera();
    }
    
    public float GetCameraXPos() { 
        return _worldController.Get2dCameraX();
    }
    
    public int ReturnShopWidthGridSize() {
        return _worldController.ReturnShopWidthGridSize();
    }
    
    public int ReturnShopLengthGridSize() {
        return _worldController.ReturnShopLengthGridSize();
    }
    
    // world character outfit update
    public void UpdateCharacterOutfit() {
        _worldController.UpdateCharacterOutfit();
    }
    
    public List<ShelfObject> GetCurrentWorldShelves() {
        return _worldController.GetCurrentWorldShelves();
    }
    
    public Dictionary<string, int> GetCurrentWorldBuffs() {
        return _worldController.GetCurrentWorldBuffs();
    }
    
    public void StartCustomerWave(string heroId) {
        _worldController.GenerateCharacterWaveById(heroId);
    }
    
    // build logic helper function
    public bool IsWorldStarted() {
        // Only tests the controller reference. Unity components compare equal to null once
        // destroyed, so a destroyed controller also counts as not started. Nothing in this class
        // sets the field back to null.
        if (_worldController == null) {
            return false;
        }
        return true;
    }
    
    public void ShowAllDisplayItemArrows(bool b = true) {
        _worldController.ShowAllDisplayItemArrows(b);
    }
    
    /// <summary>
    /// Switches the shop from setup to selling. The world controller must be bound.
    /// </summary>
    public void StartWorld() {
        // hack to show the intro message
        SetCutsceneMode(false);

        // Passes 0 where the setup and suspend paths pass 0.35 to the same darkness call.
        _worldController.FocusDarkness(Color.black, 0.0f);
        // Must be cleared before the UnpauseShop call at the end, which returns early while
        // _isSetup is set.
        _isSetup = false;
        
        Instance.PlayMusic(Constants.Music.TOWN);
        
        ShowSellPhase();
        SetMode(Constants.MenuButton.None);
        RefreshBottomPanel();
        ShowTopPanel();
        ShowOverlayUI(true);

        // Each unlocked class without a liked item loses 0.25 affinity points every time the world
        // starts.
        foreach (string c in PlayerGlobals.Instance.GetUnlockedClasses()) {
            if (!PlayerGlobals.Instance.HasLikedItem(c)) {
                PlayerGlobals.Instance.SubtractAffinityPoints(c, 0.25f);
            }
        }
        
        _worldController.HideAllowedGrid();
        
        // A shop that is unlocked but not yet opened gets a grand opening, with the restaurant
        // checked before the boutique, and the shop then stays paused. Only when neither opening
        // is pending does the shop unpause here.
        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_restaurant) &&
            PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.open_restaurant) == false) {
            _worldController.ShowGrandOpening(Constants.DungeonEffect.Restaurant);
        } else if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_boutique) &&
                   PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.open_boutique) == false) {
            _worldController.ShowGrandOpening(Constants.DungeonEffect.Boutique);
        } else {
            UnpauseShop();
        }
    }
    
    /// <summary>
    /// Enters setup and Contest mode so that UnpauseShop refuses. It then closes windows, clears
    /// characters, dims the scene and pauses before the decoration script plays. The manager,
    /// villager and ending variants repeat these steps with a different script at the end.
    /// </summary>
    public void SuspendWorldForContest() {
        _isSetup = true;
        SetMode(Constants.MenuButton.Contest);

        CloseAllWindows();
        _worldController.ResetDarkness();
        _worldController.FocusDarkness(Color.black, 0.35f);
        _worldController.ClearCharactersNoSetup(); // player was just setting heroes walking in front of desk, so this is the new way to clear
        HideUIForPuzzle();
        PauseShop();
        PlayerGlobals.Instance.ClearHeroesOnScreen();
        _worldController.PlayDecorationScript();
    }
    
    /// <summary>
    /// Same suspension sequence as the contest, ending with the management script for the given
    /// classes.
    /// </summary>
    public void SuspendWorldForManagers(List<string> classes) {
        _isSetup = true;
        SetMode(Constants.MenuButton.Contest);

        CloseAllWindows();
        _worldController.ResetDarkness();
        _worldController.FocusDarkness(Color.black, 0.35f);
        _worldController.ClearCharactersNoSetup(); // player was just setting heroes walking in front of desk, so this is the new way to clear
        HideUIForPuzzle();
        PauseShop();
        PlayerGlobals.Instance.ClearHeroesOnScreen();
        _worldController.PlayManagementScript(classes);
    }
    
    /// <summary>
    /// Same suspension sequence again, ending with the villager script for the given id.
    /// </summary>
    public void SuspendWorldForVillagers(string id) {
        _isSetup = true;
        SetMode(Constants.MenuButton.Contest);

        CloseAllWindows();
        _worldController.ResetDarkness();
        _worldController.FocusDarkness(Color.black, 0.35f);
        _worldController.ClearCharactersNoSetup(); // player was just setting heroes walking in front of desk, so this is the new way to clear
        HideUIForPuzzle();
        PauseShop();
        PlayerGlobals.Instance.ClearHeroesOnScreen();
        _worldController.PlayVillagerScript(id);
    }
    
    /// <summary>
    /// In Easy mode nothing happens, so StartEndingScene in Easy only initializes the world and
    /// plays menu music.
    /// </summary>
    public void SuspendWorldForEndings() {
        if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy) {
            return;
        }
        _SuspendWorldForEndings();
    }
    
    /// <summary>
    /// Clears characters before changing the mode, where the other suspensions clear them after
    /// dimming. Pausing and the ending script then follow, as in the contest path.
    /// </summary>
    protected void _SuspendWorldForEndings() {
        _isSetup = true;
        _worldController.ClearCharactersNoSetup(); // player was just setting heroes walking in front of desk, so this is the new way to clear
        SetMode(Constants.MenuButton.Contest);
        
        CloseAllWindows();
        _worldController.ResetDarkness();
        _worldController.FocusDarkness(Color.black, 0.35f);
        
        HideUIForPuzzle();
        PauseShop();
        PlayerGlobals.Instance.ClearHeroesOnScreen();
        _worldController.PlayEndingsScript();
    }
    
    /// <summary>
    /// Puts the shop into setup. It sets Build mode, enables items, closes windows, dims the scene,
    /// generates a character wave, refreshes the bottom panel and pauses. The defaults (false,
    /// true) show the setup phase at once.
    /// </summary>
    public void StopWorld(bool showTransition = false, bool showsetup = true) {
        _isSetup = true;
        SetMode(Constants.MenuButton.Build);
        PlayerGlobals.Instance.EnableItems(true);

        CloseAllWindows();
        _worldController.ResetDarkness();
        _worldController.FocusDarkness(Color.black, 0.35f);
        _worldController.GenerateCharacterWave(10, 0.1f, 4.0f);
        RefreshBottomPanel();
        _worldController.UnspeakChild();
        
        PauseShop();
        
        // With a transition, characters are cleared in the fade callback, and this method does not
        // show the setup phase even when showsetup is true.
        if (showTransition) {
            ShowTransition(_worldController.ClearCharacters);
        } else {
            if (showsetup) {
                ShowSetupPhase();
            }
        }
        // Runs immediately, before any requested fade has finished.
        PlayerGlobals.Instance.ClearHeroesOnScreen();
    }

    public void ZeroAlpha() {
        _container2DUI.ZeroAlpha();
    }
    
    public void ShowBlack() {
        _container2DUI.ShowBlack();
    }
    
    /// <summary>
    /// The 2D camera runs both the fade and the callback. StopWorld passes ClearCharacters here.
    /// </summary>
    public void ShowTransition(VoidCallback cb) {
        _container2DUI.DoFadeTransition(cb);
    }
    
    public void ShowTransition3(VoidCallback cb) {
        _container2DUI.DoFadeTransition3(cb);
    }
    
    public void ShowTransition2(VoidCallback cb) {
        _container2DUI.DoFadeTransition2(cb);
    }
    
    public void ShowTransitionGameOver(VoidCallback cb) {
        _container2DUI.DoFadeTransitionGameOver(cb);
    }
    
    public void ShowTransitionGameOver2(VoidCallback cb) {
        _container2DUI.DoFadeTransitionGameOver2(cb);
    }

    /// <summary>
    /// The world controller always receives true as the second argument.
    /// </summary>
    public bool UpdateDecoration(string s) {
        return _worldController.UpdateDecoration(s, true);
    }
    
    public WorldDataStyle GetCurrentStyle() {
        return _worldController.GetCurrentStyle();
    }

    /// <summary>
    /// Does nothing without a world or before the bulk bin quest is unlocked; otherwise b chooses
    /// between showing and hiding the bin.
    /// </summary>
    public void ShowBulkBin(bool b = true) {
        if (!IsWorldStarted()) {
            return;
        }
        if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Bulk_Bin)) {
            return;
        }
        if (b) {
            _worldController.ShowBulkBin();
        } else {
            _worldController.HideBulkBin();
        }
    }
    
    /// <summary>
    /// The world controller always receives true as the second argument, and the world must be
    /// started.
    /// </summary>
    public void ApplySkillOrBoost(string id) {
        _worldController.ApplySkillOrBoost(id, true);
    }
    
    public List<CropStruct> GetCurrentWorldCrops() {
        return _worldController.GetCurrentWorldCrops();
    }
    
    public void EnableShop(Constants.DungeonEffect cat) {
        _worldController.EnableShop(cat, true);
    }

    /// <summary>
    /// Binds the world controller from the root object named World. GameObject.Find returns null
    /// when that object is absent, which makes the transform access throw. After initializing with
    /// the current world and the shop name, it enters setup through StopWorld and then unwaters
    /// every crop.
    /// </summary>
    public void StartShop(string shopName, bool showSetup = true) {
        Transform world = GameObject.Find("/World").transform;
        _worldController = world.GetComponent<WorldController>();
        _worldController.Initialize(PlayerGlobals.Instance.GetCurrentWorld(), shopName);
        StopWorld(false, showSetup);
        _worldController.UnwaterAllCrops();
    }
    
    /// <summary>
    /// Plays menu music and binds the world controller the same way as StartShop, using the stored
    /// world name instead of a shop name. It then starts the ending suspension.
    /// </summary>
    public void StartEndingScene() {
        Instance.PlayMusic(Constants.Music.MENU);
        Transform world = GameObject.Find("/World").transform;
        _worldController = world.GetComponent<WorldController>();
        _worldController.Initialize(PlayerGlobals.Instance.GetCurrentWorld(), PlayerGlobals.Instance.GetWorldName());
        SuspendWorldForEndings();
    }
    
    /// <summary>
    /// Same binding as the ending scene, followed by the contest suspension.
    /// </summary>
    public void StartDecorationContest() {
        Instance.PlayMusic(Constants.Music.MENU);
        Transform world = GameObject.Find("/World").transform;
        _worldController = world.GetComponent<WorldController>();
        _worldController.Initialize(PlayerGlobals.Instance.GetCurrentWorld(), PlayerGlobals.Instance.GetWorldName());
        SuspendWorldForContest();
    }
    
    /// <summary>
    /// The shop is killed first. SetCutsceneMode(false) then sets the mode to None a second time,
    /// hides the story tooltip and shows the overlay.
    /// </summary>
    public void EndShopCustscene() {
        KillShopScene();
        SetMode(Constants.MenuButton.None);
        SetCutsceneMode(false);
    }
    
    /// <summary>
    /// Hides the start menu and bottom panel, then opens the puzzle menu and the puzzle UI. Opening
    /// the puzzle UI also hides the top panel and the overlay.
    /// </summary>
    public void StartPuzzle() {
        HideUIForPuzzle();
        ShowPuzzleMenu();
        ShowPuzzleUI();
    }
    
    // load screen when someone buys
    public void QueuePurchase(string id, ShelfItemObject item, CustomerCharacterObject character) {
        _worldController.QueuePurchase(id, item, character);
    }
    
    #region setup menu stuff
    // management mode
    public Constants.MenuButton GetMode() { return _mode; }
    public void SetMode(Constants.MenuButton mode) { _mode = mode; }
    
    public bool IsPolishMode() { 
        return GetMode() == Constants.MenuButton.Polish;
    }
    
    /// <summary>
    /// Reads _isSetup, not the mode. StopWorld and the suspensions set that flag, and StartWorld
    /// clears it.
    /// </summary>
    public bool IsSetupMode() {
        return _isSetup;
    }
    /// <summary>
    /// Turning polish off sets the mode to None, whatever mode was active before.
    /// </summary>
    public void SetPolishMode(bool b = true) { 
        if (b) {
            SetMode(Constants.MenuButton.Polish);
        } else {
            SetMode(Constants.MenuButton.None);
        }
    }
    
    public bool IsUpgradeMode() { 
        return GetMode() == Constants.MenuButton.Upgrade;
    }
    
    /// <summary>
    /// Returns false in Upgrade or Polish mode; every other mode, None included, allows actions.
    /// </summary>
    public bool IsActionAllowedMode() { 
        if (IsUpgradeMode()) return false;
        if (IsPolishMode()) return false;
        return true;
    }
    
    public void GenerateAffinityCharacter(Constants.HeroClass heroClass, Constants.Gender gender) {
        _worldController.GenerateAffinityCharacter(heroClass, gender);
    }
    
    /// <summary>
    /// Sets the flag even when no world exists; the world itself is told only when it is bound.
    /// </summary>
    public void PauseShop() {
        _isPaused = true;
        if (_worldController != null) {
            _worldController.PauseWorld();
        }
    }
    
    /// <summary>
    /// Refuses while in setup, and while the mode is Edit. Callers must clear _isSetup first. On
    /// success it also closes the message overlay.
    /// </summary>
    public void UnpauseShop() {
        if (_isSetup) {
            return;
        }
        if (GetMode() == Constants.MenuButton.Edit) {
            return;
        }
        // Reached only outside setup and Edit mode. The overlay is closed through RemoveFromStack,
        // which closes it only if it is on the stack.
        _isPaused = false;
        if (_worldController != null) {
            _worldController.UnpauseWorld();
        }
        ShowMessageOverlay(string.Empty, false, null, false);
    }

    /// <summary>
    /// Returns true whenever no world exists, whatever _isPaused holds.
    /// </summary>
    public bool IsPaused() {
        if (!IsWorldStarted()) {  // A HACK BUT IT IS NEEDED
            return true;
        }
        return _isPaused;
    }
    
    public void RefreshBottomPanel() {
        _panelBottomMenu.Open();
    }
    #endregion
    
    #region Generic Message Window functions
    /// <summary>
    /// Showing sets the text, opens the window, sets both callbacks and stacks it. Passing b as
    /// false removes it from the stack, and it is closed only if it was stacked.
    /// </summary>
    public void ShowSimpleMessage(string s, bool b = true, VoidCallback onClose = null, VoidCallback onBack = null) {
        if (b) {
            _containerSimpleMessage.SetMessage(s);
            _containerSimpleMessage.Open();
            _containerSimpleMessage.SetCloseCallback(onClose);
            _containerSimpleMessage.SetBackCallback(onBack);
            AddToStack(_containerSimpleMessage);
        } else {
            RemoveFromStack(_containerSimpleMessage);
        }
    }
    
    /// <summary>
    /// Follows the same show-or-remove pattern; showBack goes to the overlay together with the
    /// message. UnpauseShop uses the hide path with an empty message.
    /// </summary>
    public void ShowMessageOverlay(string s, bool b = true, VoidCallback onClose = null, bool showBack = false) {
        if (b) {
            _containerMessageOverlay.SetMessage(s, showBack);
            _containerMessageOverlay.Open();
            _containerMessageOverlay.SetCloseCallback(onClose);
            AddToStack(_containerMessageOverlay);
        } else {
            RemoveFromStack(_containerMessageOverlay);
        }
    }
    
    /// <summary>
    /// The window shows the name argument next to the message, and onReturn receives the string it
    /// returns.
    /// </summary>
    public void ShowInputMessage(string s, string n, bool b = true, GenericCallback<string> onReturn = null) {
        if (b) {
            _containerInputMessage.SetMessage(s);
            _containerInputMessage.SetName(n);
            _containerInputMessage.Open();
            _containerInputMessage.SetReturnCallback(onReturn);
            AddToStack(_containerInputMessage);
        } else {
            RemoveFromStack(_containerInputMessage);
        }
    }
    
    /// <summary>
    /// There is no hide flag here, unlike the other message methods; HideMissionMessage is the
    /// counterpart.
    /// </summary>
    public void ShowMissionMessage(string id, string face, string reward, VoidCallback onOk = null, VoidCallback onNo = null) {
        _containerMissionMessage.SetInfo(id, face, reward);
        _containerMissionMessage.SetOkCallback(onOk);
        _containerMissionMessage.SetNoCallback(onNo);
        _containerMissionMessage.Open();
        AddToStack(_containerMissionMessage);
    }
    
    /// <summary>
    /// Clears the OK callback and closes the window before removing it, so the window closes even
    /// if it was never stacked. RemoveFromStack closes it a second time when it finds it.
    /// </summary>
    public void HideMissionMessage() {
        _containerMissionMessage.SetOkCallback(null);
        _containerMissionMessage.Close();
        RemoveFromStack(_containerMissionMessage);
    }
    
    /// <summary>
    /// Returns without showing anything once finish_queens_quest is unlocked. Before
    /// affinity_crystal_info is unlocked, it also returns unless an affinity event key is set. The
    /// missions are randomized on every show.
    /// </summary>
    public void ShowMissionOptionMessage(bool b = true) {
        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest)) {
            return;
        }
        if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info)) {
            if (PlayerGlobals.Instance.GetAffinityEventKey() == null || PlayerGlobals.Instance.GetAffinityEventKey() == string.Empty) {
                return;
            }
        }
        
        if (b) {
            _containerMissionOptionMessage.RandomizeMissions();
            _containerMissionOptionMessage.Open();
            AddToStack(_containerMissionOptionMessage);
        } else {
            RemoveFromStack(_containerMissionOptionMessage);
        }
    }
    
    /// <summary>
    /// Hiding clears only the OK callback; the No callback stays set until the next show.
    /// </summary>
    public void ShowSimpleOptionMessage(string s, bool b = true, VoidCallback onOk = null, VoidCallback onNo = null) {
        if (b) {
            _containerSimpleOptionMessage.SetMessage(s);
            _containerSimpleOptionMessage.Open();
            _containerSimpleOptionMessage.SetOkCallback(onOk);
            _containerSimpleOptionMessage.SetNoCallback(onNo);
            AddToStack(_containerSimpleOptionMessage);
        } else {
            _containerSimpleOptionMessage.SetOkCallback(null);
            RemoveFromStack(_containerSimpleOptionMessage);
        }
    }
    
    /// <summary>
    /// The titles are set before delegating, so they change even when b is false.
    /// </summary>
    public void ShowSimpleOptionMessage(string s, string title1, string title2, bool b = true, VoidCallback onOk = null, VoidCallback onNo = null) {
        _containerSimpleOptionMessage.SetTitles(title1, title2);
        ShowSimpleOptionMessage(s, b, onOk, onNo);
    }
    
    /// <summary>
    /// Titles and badge are set in both branches. Hiding clears both callbacks, unlike the simple
    /// option message.
    /// </summary>
    public void ShowEndingOptionMessage(string s, Constants.Badge badgeType, string title1, string title2, bool b = true, VoidCallback onOk = null, VoidCallback onNo = null) {
        _containerEndingOptionMessage.SetTitles(title1, title2);
        _containerEndingOptionMessage.SetBadge(badgeType);
        if (b) {
            _containerEndingOptionMessage.SetMessage(s);
            _containerEndingOptionMessage.Open();
            _containerEndingOptionMessage.SetOkCallback(onOk);
            _containerEndingOptionMessage.SetNoCallback(onNo);
            AddToStack(_containerEndingOptionMessage);
        } else {
            _containerEndingOptionMessage.SetOkCallback(null);
            _containerEndingOptionMessage.SetNoCallback(null);
            RemoveFromStack(_containerEndingOptionMessage);
        }
    }
    
    public void EnableNowBadgesButtons() {
        _containerEndingOptionMessage.EnableNow();
    }

    public void ShowBadgeCollection() {
        // this is handled by SS now
    }
    
    public void ShowLessSimpleMessage(string s, string sprite = "chest00", string t = "A Thing Happened!", bool b = true, VoidCallback onClose = null) {
        if (b) {
            _containerLessSimpleMessage.SetMessage(s);
            _containerLessSimpleMessage.Open();
            _containerLessSimpleMessage.SetTitle(t);
            _containerLessSimpleMessage.SetSprite(sprite);
            _containerLessSimpleMessage.SetCloseCallback(onClose);
            AddToStack(_containerLessSimpleMessage);
        } else {
            RemoveFromStack(_containerLessSimpleMessage);
        }
    }
    
    /// <summary>
    /// A null or empty sprite leaves whatever sprite the window already had. Here the show flag
    /// comes last, after the callback, unlike the other message methods.
    /// </summary>
    public void ShowSimpleToggleMessage(string id, string s, string o1, string o1r, string o2, string o2r, string t = "Take a Poll!", string sprite = "chest00", CustomCallbackStringInt onClose = null, bool b = true) {
        if (b) {
            _containerSimpleToggleMessage.SetMessage(s);
            _containerSimpleToggleMessage.Open();
            _containerSimpleToggleMessage.SetTitle(t);
            _containerSimpleToggleMessage.SetOptions(id, o1, o2, o1r, o2r);
            if (sprite != null && sprite != string.Empty) {
                _containerSimpleToggleMessage.SetSprite(sprite);
            }
            _containerSimpleToggleMessage.SetCloseToggleCallback(onClose);
            AddToStack(_containerSimpleToggleMessage);
        } else {
            RemoveFromStack(_containerSimpleToggleMessage);
        }
    }
    
    /// <summary>
    /// Conversations pass the next id and no reward id; the UnlockData popup passes no next id and
    /// the unlock's reward id.
    /// </summary>
    public void RevealConversation(ConversationData data) {
        _containerReveal.Reveal(Constants.RevealMessageType.Conversation, data.Text, data.SpriteName, data.Name, data.NextId, null);
    }
    
    public void RevealPopup(UnlockData data) {
        _containerReveal.Reveal(Constants.RevealMessageType.Popup, data.finish_desc, data.sprite, data.name, null, data.GetRewardId());
    }
    
    public void RevealPopup(string text, string title, string sprite = "popup00") {
        _containerReveal.Reveal(Constants.RevealMessageType.Popup, text, sprite, title, null, null);
    }
    
    /// <summary>
    /// The delay, 4 seconds by default, is passed to the reveal container unchanged.
    /// </summary>
    public void RevealAuto(string msg, string sprite, string title, float delay = 4.0f) {
        _containerReveal.RevealAuto(msg, sprite, title, delay);
    }
    
    /// <summary>
    /// On a payment day outside Easy and Contest, if the player cannot pay the event value, this
    /// calls FireTodaysEventManually and keeps the stacked windows open. On an ending day outside
    /// Contest and Easy, it fires the ending and returns without opening the report. Passing
    /// passDay as false tells the report to skip passing the day.
    /// </summary>
    public void ShowDayEndMenu(bool b = true, bool passDay = true, bool okToClose = true) {
        if (b) {
            EventStruct todaysEvent = GetTodaysEvent();
            if (todaysEvent != null && todaysEvent.EventType == Constants.EventCategory.Payment && PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Easy && GetMode() != Constants.MenuButton.Contest) {
                // The cast requires Payment events to be PaymentEventStruct instances; any other
                // type here throws InvalidCastException.
                int eventValue = ((PaymentEventStruct)todaysEvent).Value;
                if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy) {
                    eventValue /= 2;
                }
                if (!PlayerGlobals.Instance.HasEnoughGold(eventValue)) { // not enough money!
                    // might as well fire the event now
                    FireTodaysEventManually();
                    okToClose = false;
                }
            }
            if (okToClose) {
                CloseAllWindows();
            }
            if (todaysEvent != null && todaysEvent.EventType == Constants.EventCategory.Ending && Instance.GetMode() != Constants.MenuButton.Contest && PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Easy) { // ending events just load normally
                FireTodaysEventManually();
                return;
            }
            if (!passDay) {
                _containerDayEnd.BypassDayPass();
            }
            _containerDayEnd.Open();
        } else if (_containerDayEnd.gameObject.activeSelf) {
            // Only an open report closes: its close ends the shop day (a day passes), and leaving
            // the shop closes it again when it was already closed.
            _containerDayEnd.Close();
        }
    }
    
    public void ShowContestText(int score) {
        _storyTooltip.ShowScore(score);
    }
    
    public void ShowManagementText(List<string> heroClasses) {
        _storyTooltip.ShowManageText(heroClasses);
    }
    
    /// <summary>
    /// Always asks for the badge with false.
    /// </summary>
    public void ShowEndingText() {
        _CalcBadgeNo();
    }
    
    /// <summary>
    /// Same as _CalcBadgeNo except that PlayerGlobals computes the badge with true.
    /// </summary>
    private void _CalcBadgeYes() {
        Constants.Badge badgeType = PlayerGlobals.Instance.CalculateBadge(true);
        _storyTooltip.ShowEndingText(badgeType);
    }
    
    private void _CalcBadgeNo() {
        Constants.Badge badgeType = PlayerGlobals.Instance.CalculateBadge(false);
        _storyTooltip.ShowEndingText(badgeType);
    }
    #endregion
    
    #region Hover tooltips
    /// <summary>
    /// Every show passes the fixed values 0.1 and 1.0 along with the message and position.
    /// </summary>
    public void Show2DTooltip(string msg, Vector3 worldPos) {
        _buttonTooltip.Show(msg, worldPos, 0.1f, 1.0f);
    }
    
    /// <summary>
    /// Logs an error instead of throwing when the tooltip was never bound. EndBuildPhase calls this
    /// even when no world exists.
    /// </summary>
    public void ForceHide2DTooltip() {
        if (_buttonTooltip != null) {
            _buttonTooltip.Hide();
        } else {
            HelperGlobals.Instance.SendMessage("Trying to hide button tooltip that is null", Constants.DebugType.Error);
        }
    }
    
    public void Force2DTooltipAlpha(string msg, Vector3 worldPos, float f = 1f) {
        _buttonTooltip.ForceAlpha(msg, worldPos, f);
    }
    
    public GameObject GetTooltipGO() {
        return _buttonTooltip.gameObject;
    }
    #endregion
    
    #region Gui2dCamera stuff
    /// <summary>
    /// A null message is logged and dropped. The extra camera converts the screen position into a
    /// world position, so the position must be in that camera's screen space.
    /// </summary>
    public void ShowAnimatedText(string msg, Vector3 screenPos, float time = 0.75f, bool showShadow = false) {
        if (msg == null) { // i dont know, but seriously it sucks! ;)
            HelperGlobals.Instance.SendMessage("SOMEONE WANTS TO SAY SOMETHING BUT ITS NULL!", Constants.DebugType.Message);
            return;
        }
        Vector3 worldPos = Instance.GetExtraCamera().ScreenToWorldPoint(screenPos);
        _container2DUI.CreateNewText(msg, worldPos, time, showShadow);
    }
    
    /// <summary>
    /// A null message is logged and dropped. The position is used as a world position exactly as
    /// given, with no camera conversion.
    /// </summary>
    public void ShowBattleText(string msg, Vector3 position, Color32 color, float time = 1.5f) {
        if (msg == null) { // i dont know, but seriously it sucks! ;)
            HelperGlobals.Instance.SendMessage("SOMEONE WANTS TO SAY SOMETHING BUT ITS NULL!", Constants.DebugType.Message);
            return;
        }
        string hexy = HelperGlobals.Instance.ColorToHex(color);
        // The prefix is ^c, then the hex characters at indexes 0, 2 and 5, then f. For "ff8800"
        // that gives ^cf80f. The hex text must have at least six characters or the indexing
        // throws.
        msg = string.Format("^c{0}{1}{2}f{3}", hexy[0], hexy[2], hexy[5], msg);
        _container2DUI.CreateNewText(msg, position, time, false);
    }
    
    /// <summary>
    /// Converts from screen space with the extra camera; the one-shot overloads below take a
    /// position local to the parent instead.
    /// </summary>
    public void PlayParticleEffectOnce(Constants.ParticleEffect fx, Vector3 screenPos) {
        Vector3 worldPos = Instance.GetExtraCamera().ScreenToWorldPoint(screenPos);
        _container2DUI.PlayParticleEffectOnce(fx, worldPos);
    }
    
    public void PlayParticleEffectOneShot(Constants.ParticleEffect fx, Transform parent, Vector3 localPos) {
        _container2DUI.PlayParticleEffectOneShot(fx, parent, localPos);
    }
    
    /// <summary>
    /// Plays the effect at the parent's origin.
    /// </summary>
    public void PlayParticleEffectOneShot(Constants.ParticleEffect fx, Transform parent) {
        PlayParticleEffectOneShot(fx, parent, Vector3.zero);
    }
    #endregion
    
    #region Combat Functions
    public void ShowPuzzleMenu(bool b = true) {
        if (b) {
            _containerPuzzleMenu.Open();
        } else {
            _containerPuzzleMenu.Close();
        }
    }
    
    public List<PetScript> SetPuzzlePetButtons() {
        return _containerPuzzleMenu.SetPuzzlePetButtons();
    }
    
    /// <summary>
    /// Opening hides the top panel and overlay, and closing shows both again, whatever state they
    /// were in before.
    /// </summary>
    public void ShowPuzzleUI(bool b = true) {
        if (b) {
            _containerPuzzleUI.Open();
            HideTopPanel();
            ShowOverlayUI(false);
        } else {
            _containerPuzzleUI.Close();
            ShowTopPanel();
            ShowOverlayUI(true);
        }
    }
    
    public void ShowResultsScreen(List<string> itemsObtained, List<string> warpedItems, int goldObtained, List<string> itemsUsed, bool didWin) {
        _containerPuzzleUI.ShowRewards(itemsObtained, warpedItems, goldObtained, itemsUsed, didWin);
    }
    
    public void ShowResultsScreenEscape(List<string> itemsObtained, List<string> warpedItems, int goldObtained, List<string> itemsUsed, bool didWin, bool didEscape) {
        _containerPuzzleUI.ShowRewardsEscape(itemsObtained, warpedItems, goldObtained, itemsUsed, didWin, didEscape);
    }
    
    /// <summary>
    /// Null-checked, so health updates before Init are ignored.
    /// </summary>
    public void UpdateHealth(float hp, bool playSound = false) {
        if (_containerPuzzleUI != null) {
            _containerPuzzleUI.UpdateHealth(hp, playSound);
        }
    }
    
    /// <summary>
    /// Returns null before Init.
    /// </summary>
    public Transform GetPuzzleUI() {
        if (_containerPuzzleUI != null) {
            return _containerPuzzleUI.transform;
        }
        return null;
    }
    
    public void ShowInfoText(string msg) {
        _containerPuzzleUI.ShowInfoText(msg);
    }
    
    public void HideInfoText() {
        _containerPuzzleUI.HideInfoText();
    }
    
    public void ShowCurrentDungeonTutorial() {
        _containerPuzzleUI.ShowCurrentDungeonTutorial();
    }
    #endregion
    
    #region build menu packs
    public void ShowBuildMenu(bool show = true) {
        if (!show) {
            _containerBuildMenu.Close();
        } else {
            _containerBuildMenu.Open();
        }
    }
    
    public void OnHoverBuild(string id, int lvl, bool b) {
        _containerBuildMenu.OnHoverBuild(id, lvl, b);
    }
    
    public void OnHoverSelect(string id, bool b) {
        _containerSellablesMenu.OnHoverSelect(id, b);
    }
    
    public void ShowActionMenu(bool show = true) {
        if (!show) {
            _containerActionMenu.Close();
        } else {
            _containerActionMenu.Open();
        }
    }
    
    public bool IsPopupWaveActive() {
        return _containerActionMenu.IsPopupWaveActive();
    }
    
    public void RememberFixturePositions() {
        _worldController.RememberFixturePositions();
    }
    
    public void ShowBuildOverlap(bool show = true) {
        if (!show) {
            _containerBuildOverlap.Close();
        } else {
            _containerBuildOverlap.Open();
        }
    }
    
    /// <summary>
    /// Reports only whether the overlap container's own object is active.
    /// </summary>
    public bool IsBuildOverlapOpen() {
        return _containerBuildOverlap.gameObject.activeSelf;
    }
    
    public bool IsRightClickContainerOpen() {
        return _persistentController.IsRightClickContainerOpen();
    }
    #endregion
    
    // datas when we get into the real stuff
    public void EnableGrid(bool b = true) {
        _worldController.EnableGrid(b);
    }
    
    public void HideAllowedGrid() {
        _worldController.HideAllowedGrid();
    }
    
    /// <summary>
    /// The id is stored before the world creates the fixture so that validation and refunds can
    /// read it.
    /// </summary>
    public void CreateNewFixture(string id) {
        SetCurrentBuildItemId(id);
        _worldController.CreateNewFixture(id);
    }
    
    public ShelfObject CreateNewFixtureFromSave(string id, int level, PointInt loc, float dur, bool move, bool store) {
        return _worldController.CreateNewFixtureFromSave(id, level, loc, dur, move, store);
    }
    
    /// <summary>
    /// Fixtures created from storage leave _currentBuildId unchanged.
    /// </summary>
    public ShelfObject CreateFixtureFromStorage(string id, int level, float dur) {
        ShelfObject createdFromStorage = _worldController.CreateFixtureFromStorage(id, level, dur);
        return createdFromStorage;
    }
    
    public string GetCurrentBuildItemId() {
        return _currentBuildId;
    }
    
    public ShelfObject GetCurrentBuildFixture() {
        return _worldController.GetCurrentFixture();
    }
    
    public GridObject GetGridObject(int col, int row) {
        return _worldController.GetGridObject(col, row);
    }
    
    public ShelfObject GetGridObjectShelf(int col, int row) {
        return _worldController.GetGridObjectShelf(col, row);
    }
    
    public bool HasFocusBuilding() {
        return _worldController.HasFocusBuilding();
    }
    
    public void SetCurrentBuildItemId(string id) {
        _currentBuildId = id;
    }
    
    /// <summary>
    /// Null means nothing is selected; IsCurrentBuildingValid then shows "No fixture selected".
    /// </summary>
    public void ResetCurrentBuildItemId() {
        _currentBuildId = null;
    }
    
    public bool EvaluateBuildingInProgress() {
        return _worldController.EvaluateBuildingInProgress();
    }
    
    /// <summary>
    /// Refunds round(cost × refundPercent) before asking the world to destroy the fixture. For a
    /// cost of 125 at 0.5, the product 62.5 rounds to 62, because Mathf.RoundToInt picks the even
    /// neighbour at .5. The gold is added whatever the world call returns.
    /// </summary>
    public bool DestroyBuildingInProgress(bool isDestroy = false, float refundPercent = 1.0f) {
        FixtureData theFix = DataGlobals.Instance.GetFixtureById(_currentBuildId);
        PlayerGlobals.Instance.AddGold(Mathf.RoundToInt(theFix.GetCost() * refundPercent));
        return _worldController.DestroyBuildingInProgress(isDestroy);
    }
    
    public bool CurrentFixtureIsFromStorage() {
        return _worldController.CurrentFixtureIsFromStorage();
    }
    
    public bool CancelCreateFromStorage() {
        return _worldController.CancelCreateFromStorage();
    }
    
    /// <summary>
    /// For a null id, or a fixture that still holds items, this shows a message, resets the current
    /// fixture with false and returns false.
    /// </summary>
    public bool IsCurrentBuildingValid() {
        if (_currentBuildId == null) {
            ShowSimpleMessage("No fixture selected", true);
            _worldController.ResetCurrentFixture(false);
            return false;
        }
        if (_worldController.CurrentFixtureHasItems()) {
            ShowSimpleMessage("Fixture should be empty", true);
            _worldController.ResetCurrentFixture(false);
            return false;
        }
        return true;
    }
    
    public void FocusShelf(ShelfObject shelf) {
        _worldController.FocusBuilding(shelf);
    }
    
    /// <summary>
    /// The world call always receives true.
    /// </summary>
    public bool AddShelfToStorage(bool showRemovedSkills) { 
        if (IsCurrentBuildingValid()) {
            _worldController.AddShelfToStorage(true);
            return true;
        }
        return false;
    }
    
    public void SetWorldLevel(int n) {
        _worldController.SetWorldLevel(n);
    }
    
    public void SetShopStyle(string name, WorldDataStyle style) {
        _worldController.SetShopStyle(name, style);
    }
    
    public void InitializeGrid(string name) {
        _worldController.InitializeGrid(name);
    }
    
    /// <summary>
    /// Returns level 1 and logs an error when no world exists.
    /// </summary>
    public int GetCurrentWorldLevel() {
        if (!IsWorldStarted()) {
            HelperGlobals.Instance.SendMessage("Tying to get world level but world is null", Constants.DebugType.Error);
            return 1;
        }
        return _worldController.GetWorldLevel();
    }
    
    public void AddCrop(CropStruct crop) {
        _worldController.AddCropFromLoad(crop);
    }
    
    public bool PlantSeed(string id, int position) {
        return _worldController.PlantSeed(id, position);
    }
    
    /// <summary>
    /// UpdateCrops runs before UnwaterAllCrops; without a world, both are skipped.
    /// </summary>
    protected void _UpdateCrops() {
        if (!IsWorldStarted()) {
            return;
        }
        _worldController.UpdateCrops();
        _worldController.UnwaterAllCrops();
    }
    
    // New quest update system
    protected void _UpdateMissions() {
        PlayerGlobals.Instance.UpdateHeroQuests();
    }
    
    /// <summary>
    /// With a world, it resets the fixture, closes windows and unpauses; UnpauseShop still refuses
    /// in setup or Edit mode. The tooltip is hidden either way.
    /// </summary>
    public void EndBuildPhase() {
        if (_worldController != null) {
            _worldController.ResetCurrentFixture(false);
            CloseAllWindows();
            UnpauseShop();
        }
        ForceHide2DTooltip();
    }

    public void CallCustomer() {
        _worldController.CallCustomer();
    }
    
    /// <summary>
    /// Runs in order: crops, hero quests, a possible new special event, then calendar events.
    /// </summary>
    public void CheckDayEvents() {
        _UpdateCrops();
        _UpdateMissions();
        // The roll needs the top panel (this same call clears the event label), an unevaluated
        // event, and a Random.Range(0, 100) result below the percentage. The integer range yields
        // 0 to 99, so a percentage of 25 passes on 25 of the 100 values.
        if (UpdateSpecialEvent(string.Empty, false) && !IsEventEvaluated() && UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentSpecialEvent()) {
            PlayerGlobals.Instance.RandomizeSpecialEvent();
        }
        // Saving happens only when no calendar event fired today; when one fires, neither save
        // runs here.
        if (!_UpdateEvents()) {
            
            // prevent the building save on adventures from destroying time on start of day and incrementing day again
            if (IsWorldStarted()) {
                PlayerGlobals.Instance.SaveShopData(0);
            }
            PlayerGlobals.Instance.AutoSaveExternal();
        }
    }
    
    /// <summary>
    /// Looks only at this month's events whose day index is after today and at most daysFromToday
    /// ahead; with today at 5 and the default of 1, only index 6 counts. Each event in that window
    /// is logged with one-based day numbers, and the first Payment found returns true. The window
    /// stops at the end of the month.
    /// </summary>
    public bool CheckPaymentEvents(int daysFromToday = 1) {
        int currMonth = PlayerGlobals.Instance.GetGameTime().Month;
        int currDay = PlayerGlobals.Instance.GetGameTime().Day;
        
        EventStruct tmpEvent;
        foreach (KeyValuePair<int, EventStruct> kvp in GetThisMonthsEvents()) {
            if (kvp.Key > currDay && kvp.Key <= currDay+daysFromToday) {
                tmpEvent = kvp.Value;
                HelperGlobals.Instance.SendMessage(string.Format("Fired future event (Reminder?): {0} is on {1} {2}. Today is day {3}", tmpEvent.GetId(), Constants.GetMonthName(currMonth), kvp.Key+1, currDay+1), Constants.DebugType.ToDo);
                if (tmpEvent.EventType == Constants.EventCategory.Payment) {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Uses the same window, but any event in it returns true.
    /// </summary>
    public bool CheckTimeFrameEvents(int daysFromToday) {
        int currMonth = PlayerGlobals.Instance.GetGameTime().Month;
        int currDay = PlayerGlobals.Instance.GetGameTime().Day;
        
        EventStruct tmpEvent;
        foreach (KeyValuePair<int, EventStruct> kvp in GetThisMonthsEvents()) {
            if (kvp.Key > currDay && kvp.Key <= currDay+daysFromToday) {
                tmpEvent = kvp.Value;
                HelperGlobals.Instance.SendMessage(string.Format("Fired future event (Reminder?): {0} is on {1} {2}. Today is day {3}", tmpEvent.GetId(), Constants.GetMonthName(currMonth), kvp.Key+1, currDay+1), Constants.DebugType.ToDo);
                return true;
            }
        }
        return false;
    }
        
    /// <summary>
    /// Reports the EXPANDER achievement through HelperGlobals before the world expands the shop.
    /// </summary>
    public void ExpandShop() {
        HelperGlobals.Instance.SetSteamAchievement("EXPANDER");
        _worldController.ExpandShop();
    }
    
    /// <summary>
    /// Looks up today's day index in this month's filtered map, so an event removed by the unlock
    /// filter is not returned.
    /// </summary>
    public EventStruct GetTodaysEvent() {
        foreach (KeyValuePair<int, EventStruct> kvp in GetThisMonthsEvents()) {
            if (kvp.Key == PlayerGlobals.Instance.GetGameTime().Day) {
                return kvp.Value;
            }
        }
        return null;
    }
    #region Tomorrow's things
    /// <summary>
    /// The lookup moves to the next day index; on day index 27 or later it moves to day 0 of the
    /// following month, and a month index of 12 or more wraps to 0; the result is then read
    /// through GetThisDaysEvent.
    /// </summary>
    public EventStruct GetTomorrowsEvent() {
        // Example: month 11, day 27 becomes month 0, day 0. GetThisDaysEvent then passes the
        // offset 0 - 11 = -11, and (11 - 11) % 12 = 0 selects month 0's events.
        int theMonth = PlayerGlobals.Instance.GetGameTime().Month;
        int theDay = PlayerGlobals.Instance.GetGameTime().Day;
        
        if (theDay >= 27) {
            theDay = 0;
            theMonth++;
        } else {
            theDay++;
        }
        
        if (theMonth >= 12) {
            theMonth = 0;
        }
        
        return GetThisDaysEvent(theMonth, theDay);
    }
    
    /// <summary>
    /// Turns the absolute month into an offset from the current month, because GetThisMonthsEvents
    /// takes only offsets. The offset is negative after a year wrap.
    /// </summary>
    public EventStruct GetThisDaysEvent(int month, int day) {
        int monthOffset = month - PlayerGlobals.Instance.GetGameTime().Month;
        
        foreach (KeyValuePair<int, EventStruct> kvp in GetThisMonthsEvents(monthOffset)) {
            if (kvp.Key == day) {
                return kvp.Value;
            }
        }
        return null;
    }
    #endregion
    /// <summary>
    /// Builds a map from day index to event for the month at offset nOffset from now. At most one
    /// event is kept per day.
    /// </summary>
    public Dictionary<int, EventStruct> GetThisMonthsEvents(int nOffset = 0) {
        Dictionary<int, EventStruct> monthEvents = new Dictionary<int, EventStruct>();
        foreach (EventStruct curEvent in DataGlobals.Instance.GetCalendarEvents()) {
            // Past the year and month checks, an event passes if its unlock is the payment or
            // ending unlock, the game month is past 4, it is a Challenge, or its unlock quest is
            // done.
            if (curEvent.IsThisYear(curEvent.Year) && curEvent.IsThisMonth(nOffset)) {
                // always show day 1 event if relates to payment
                // always show day 27 ending stuff - temporarily
                // if progressed far show anything
                // otherwise, only unlocked events
                if (curEvent.GetUnlock() == Constants.UnlockId.Payment_Event || curEvent.GetUnlock() == Constants.UnlockId.Ending_Event || PlayerGlobals.Instance.GetGameTime().Month > 4 || curEvent.EventType == Constants.EventCategory.Challenge || PlayerGlobals.Instance.IsQuestUnlocked(curEvent.GetUnlock())) {
                    // The event's month must also equal (current month + nOffset) % 12; for month
                    // 10 with offset 1, that is 11.
                    if (curEvent.Month == (PlayerGlobals.Instance.GetGameTime().Month + nOffset)%12) {
                        // When a second event falls on the same day, an Ending or Payment event
                        // replaces the first one outside Easy mode. Any other type is dropped, so
                        // calendar order decides which event stays.
                        if (monthEvents.ContainsKey(curEvent.Day)) {
                            if (curEvent.EventType == Constants.EventCategory.Ending) {
                                HelperGlobals.Instance.SendMessage(string.Format("More than one event found for date {0}/{1}. Max one allowed per day, overwriting {2}", curEvent.Month+1, curEvent.Day+1, monthEvents[curEvent.Day].GetId()), Constants.DebugType.Message);
                                if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Easy) {
                                    monthEvents[curEvent.Day] = curEvent; // take precedence - WHEW
                                }
                            } else if (curEvent.EventType == Constants.EventCategory.Payment) {
                                HelperGlobals.Instance.SendMessage(string.Format("More than one event found for date {0}/{1}. Max one allowed per day, overwriting {2}", curEvent.Month+1, curEvent.Day+1, monthEvents[curEvent.Day].GetId()), Constants.DebugType.Message);
                                if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Easy) {
                                    monthEvents[curEvent.Day] = curEvent; // take precedence - WHEW
                                }
                            } else {
                                HelperGlobals.Instance.SendMessage(string.Format("More than one event found for date {0}/{1}. Max one allowed per day, failed adding {2}", curEvent.Month+1, curEvent.Day+1, curEvent.GetId()), Constants.DebugType.Message);
                            }
                        } else {
                            monthEvents.Add(curEvent.Day, curEvent);
                        }
                    }
                }
            }
        }
        return monthEvents;
    }
    
    /// <summary>
    /// Fires only the first calendar event that reports itself as today, with no month filter or
    /// unlock check. It returns true whenever such an event is found, even if _FireEvent does
    /// nothing for that type.
    /// </summary>
    private bool _UpdateEvents() {
        foreach (EventStruct curEvent in DataGlobals.Instance.GetCalendarEvents()) {
            if (curEvent.IsToday()) {
                _FireEvent(curEvent);
                return true;
            }
        }
        return false;
    }

    #region event card stuff
    /// <summary>
    /// Only Payment and Challenge events do anything, and neither does in Easy mode; other types
    /// fall through. The casts require those categories to use the matching subclasses.
    /// </summary>
    private void _FireEvent(EventStruct firedEvent) {
        switch (firedEvent.EventType) {
            case Constants.EventCategory.Payment:
                if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Easy) {
                    ((PaymentEventStruct)firedEvent).FireEvent();
                }
                break;
            case Constants.EventCategory.Challenge:
                if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Easy) {
                    ((ChallengeEventStruct)firedEvent).FireEvent ();
                }
                break;
        }
    }
    
    /// <summary>
    /// ShowWorldMap opens this on a decoration contest day.
    /// </summary>
    public void ShowWorldSelectionMessage() {
        _containerSelectWorld.Open();
    }
    
    /// <summary>
    /// Only Ending events do anything, and not in Easy mode; any other type, or no event today,
    /// does nothing.
    /// </summary>
    public void FireTodaysEventManually() {
        EventStruct todaysEvent = GetTodaysEvent();
        if (todaysEvent == null) {
            return;
        }
        Constants.EventCategory eventType = todaysEvent.EventType;
        switch (eventType) {
            case Constants.EventCategory.Ending:
                if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Easy) {
                    ((EndingEventStruct)todaysEvent).FireEvent();
                }
                break;
        }
    }
    #endregion
    
    #region menus
    public void ShowCraftMenu() {
        _containerCraftingMenu.Open();
    }
    
    public void ShowMerchantMenu() {
        _containerMerchantMenu.Open();
    }
    
    public void HideMerchantMenu() {
        _containerMerchantMenu.Close();
    }
    
    public void ShowDecorateMenu() {
        _containerDecorateMenu.Open();
    }
    
    public void ShowBankMenu() {
        _containerBankMenu.Open();
    }
    
    public void ShowSelectManager() {
        _containerSelectManager.Open();
    }
    
    public void HideSelectManager() {
        _containerSelectManager.Close();
    }
    
    public void ShowTrainingMenu() {
        _containerTrainingMenu.Open();
    }
    
    public void SetTrainingItem(string id, int level) {
        _containerTrainingMenu.SetTrainingItem(id, level);
    }
    
    public void ShowCollectionsMenu(Constants.CollectionButton collectionType) {
        _containerCollectionsPane.ShowMenu(collectionType);
    }
    
    public void ShowBoostsMenu() {
        _containerCollectionsPane.ShowMenu(Constants.CollectionButton.Boosts);
    }
    
    /// <summary>
    /// This toggle does not stack the window; the ShelfObject overload below sets the sender and
    /// stacks it.
    /// </summary>
    public void ShowUpgradeMenu(bool b = true) {
        if (b) {
            _containerUpgrade.Open();
        } else {
            _containerUpgrade.Close();
        }
    }
    
    /// <summary>
    /// Only passes the shelf, item and click position to the furnish container; this method never
    /// calls Open itself.
    /// </summary>
    public void ShowFurnishMenu(ShelfObject shelf, ShelfItemObject shelfObj, PointInt clickPos) {
        _containerFurnishMenu.SetShelfAndItem(shelf, shelfObj, clickPos);
    }
    
    public void HideFurnishMenu() {
        _containerFurnishMenu.Close();
    }
    #endregion
    
    #region inventory selection
    /// <summary>
    /// Ignored outside setup mode.
    /// </summary>
    public void ShowSellablesMenu(ShelfObject sender, PointInt clickPosition) {
        if (!IsSetupMode()) {
            return;
        }
        _containerSellablesMenu.SetSenderAndPosition(sender, clickPosition);
        _containerSellablesMenu.Open();
        AddToStack(_containerSellablesMenu);
    }
    
    public void ShowUpgradeMenu(ShelfObject sender) {
        _containerUpgrade.SetSender(sender);
        _containerUpgrade.Open();
        AddToStack(_containerUpgrade);
    }
    
    /// <summary>
    /// Closes the stacked windows first only in None mode, and disables the buttons for viewing.
    /// The same container also serves selling, training, missions and consumables, so each entry
    /// point sets up its buttons before opening.
    /// </summary>
    public void ShowInventoryMenu() { // READ ONLY (VIEW ONLY)
        if (GetMode() == Constants.MenuButton.None) {
            CloseAllWindows();
        }
        _containerSellablesMenu.EnableButtons(false);
        _containerSellablesMenu.Open();
        AddToStack(_containerSellablesMenu);
    }
    
    public void ShowTrainingItemMenu() {
        _containerSellablesMenu.EnableCancelButtonOnly();
        _containerSellablesMenu.SetCategory(Constants.SellablesCategory.Other, Constants.SpecialCategory.None, -1);
        _containerSellablesMenu.Open();
        AddToStack(_containerSellablesMenu);
    }
    
    /// <summary>
    /// Hiding closes the window and then removes it; RemoveFromStack closes it again if it was
    /// stacked.
    /// </summary>
    public void ShowBulkBinInventory(bool b = true) {
        if (b) {
            _containerBinInventory.Open();
            AddToStack(_containerBinInventory);
        } else {
            _containerBinInventory.Close();
            RemoveFromStack(_containerBinInventory);
        }
    }
    
    public void ShowBulkBinAdjust(bool b = true) {
        // The popup is the bin window's child: it shows only with that window open.
        if (b) {
            ShowBulkBinInventory();
        }
        _containerBinInventory.ShowAdjust(b);
    }
    
    /// <summary>
    /// Buttons are disabled and only Back is enabled; the callback receives a string from the menu.
    /// </summary>
    public void ShowMissionItemMenu(GenericCallback<string> callback) {
        _containerSellablesMenu.EnableButtons(false);
        _containerSellablesMenu.EnableBackOnly();
        _containerSellablesMenu.SetCallback(callback);
        _containerSellablesMenu.Open();
        AddToStack(_containerSellablesMenu);
    }
    
    public void ShowClosetMenu(Constants.ClosetMode mode = Constants.ClosetMode.Owned) {
        _containerClosetMenu.SetMode(mode);
        _containerClosetMenu.Open();
        AddToStack(_containerClosetMenu);
    }
    
    /// <summary>
    /// seedPos defaults to -1, the same value ShowTrainingItemMenu passes with the Other category.
    /// </summary>
    public void ShowConsumablesMenu(Constants.SellablesCategory cat, Constants.SpecialCategory special = Constants.SpecialCategory.None, int seedPos = -1) {
        _containerSellablesMenu.EnableCancelButtonOnly();
        _containerSellablesMenu.SetCategory(cat, special, seedPos);
        _containerSellablesMenu.Open();
        AddToStack(_containerSellablesMenu);
    }
    
    public void HideSellablesMenu() {
        _containerSellablesMenu.Close();
        RemoveFromStack(_containerSellablesMenu);
    }
    
    public void HideCraftablesMenu() {
        _containerCraftablesMenu.Close();
        RemoveFromStack(_containerCraftablesMenu);
    }
    
    #endregion
    
    // Options Menu Utilities
    public bool IsFullscreen() {
        return _isFullscreen;
    }
    
    /// <summary>
    /// Returns early when the setting is unchanged. Fullscreen uses the current display resolution
    /// at 60 Hz. Windowed mode restores LastWidth and LastHeight from PlayerPrefs when both keys
    /// exist, and otherwise uses 1280 by 720.
    /// </summary>
    public void ToggleFullscreen(bool isFull) {
        if (isFull == _isFullscreen) {
            return;
        }
        _isFullscreen = isFull;
        if (_isFullscreen) {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true, 60);
        } else {
            if (PlayerPrefs.HasKey("LastWidth") && PlayerPrefs.HasKey("LastHeight")) {
                _persistentController.SetCurrWH(PlayerPrefs.GetInt("LastWidth"), PlayerPrefs.GetInt("LastHeight"));
            } else {
                _persistentController.SetCurrWH(1280, 720);
            }
        }
    }
    
    /// <summary>
    /// Acts only in Training mode, and only for Armor or Weapon; other categories are ignored.
    /// </summary>
    public void RefreshEquipment(Constants.SellablesCategory cat, Constants.MenuButton mode = Constants.MenuButton.Training) {
        if (mode == Constants.MenuButton.Training) {
            if (cat == Constants.SellablesCategory.Armor) {
                _containerTrainingMenu.RefreshArmor();
            } else if (cat == Constants.SellablesCategory.Weapon) {
                _containerTrainingMenu.RefreshWeapon();
            }
        }
    }
    
    /// <summary>
    /// Stores the flag even without a music controller, so IsMusicOn reflects the option before
    /// Init.
    /// </summary>
    public void ToggleMusic(bool isOn) {
        _isMusicOn = isOn;
        
        if (_musicController != null) {
            _musicController.ToggleMusic(_isMusicOn);
        }
    }
    
    public void ToggleSound(bool isOn) {
        _isSoundOn = isOn;
        
        if (_musicController != null) {
            _musicController.ToggleSound(_isSoundOn);
        }
    }
    
    public bool IsSoundOn() { return _isSoundOn; }
    public bool IsMusicOn() { return _isMusicOn; }
    
    public void ToggleTutorial(bool isOn) {
        _isTutorialOn = isOn;
    }
    
    public bool IsTutorialOn() { return _isTutorialOn; }
    
    #region music controller packs
    /// <summary>
    /// Unlike the toggles, these use the music controller without a null check, so Init must have
    /// bound it.
    /// </summary>
    public void PlayMusic(Constants.Music music) {
        _musicController.PlayMusic(music);
    }
    
    public void FadeCurrentMusic(float sec = 2.0f) {
        _musicController.FadeCurrentMusic(sec);
    }
    
    public void PlaySoundEffect(Constants.SoundEffect sfx, int layer = 0) {
        _musicController.PlaySoundEffect(sfx, layer);
    }
    #endregion
}
