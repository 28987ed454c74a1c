/*
 * Drives an action menu with three cooldown timers, one each for calling a customer, advertising a
 * wave and polishing items. Every frame _UpdateProgress recomputes each target interval from
 * PlayerGlobals, adds the frame time to each timer, mirrors the ratio into that timer's progress
 * bar, and enables a button only once its timer reaches its target. Calling and advertising spend
 * gold through PlayerGlobals and restart their timer; advertising opens PopupWave, whose back
 * callback starts the customer wave. _OnOpen refreshes costs, catches the timers up for time that
 * passed since the last update, shows only unlocked actions and may pause the shop for a polish
 * tutorial.
 */
using UnityEngine;
using System.Collections;

public class ContainerActionMenu : BaseWindow {
    private UIButton _callCustomerButton;
    private UILabel _callCustomerCost;
    private UIProgressBar _progress;
    private UIProgressBar _progress2;
    private UIProgressBar _progress3;
    private UIButton _polishButton;
    private UILabel _polishCost;
    private UIButton _waveButton;
    private UILabel _waveCost;

    /// <summary>
    /// Time.time of the last _UpdateProgress run; _OnOpen uses it to work out how much time passed
    /// since then.
    /// </summary>
    private float _lastValue;
    /// <summary>
    /// Seconds each timer must reach; these defaults are replaced in _OnAwake and then recomputed
    /// every frame.
    /// </summary>
    private float _targetInterval = 10f;
    private float _targetInterval2 = 30f;
    private float _targetInterval3 = 15f;
    /// <summary>
    /// Seconds accumulated by each timer; the call timer goes back to 0 after a paid call and the
    /// wave timer after a paid advertisement.
    /// </summary>
    private float _intervalValue;
    private float _intervalValue2;
    private float _intervalValue3;
    /// <summary>
    /// Two overlays shown one at a time: the whole-screen one, or the small one while polishing.
    /// </summary>
    private GameObject _darken;
    private GameObject _darkenSmall;
    private PopupWave _popupWave;

    public override void _OnAwake()
    {
        _darken = transform.Find("Darken").gameObject;
        _darkenSmall = transform.Find("DarkenSmall").gameObject;
        _popupWave = transform.Find("PopupWave").GetComponent<PopupWave>();
        // The popup reports the chosen sprite name back here, which starts the wave.
        _popupWave.SetBackCallback(ReceiveWaveCallback);

        _callCustomerButton = transform.Find("CallButton").GetComponent<UIButton>();
        EventDelegate.Add(_callCustomerButton.onClick, _OnCallCustomerClick);
        _callCustomerCost = _callCustomerButton.transform.Find("Cost").GetComponent<UILabel>();
        _progress = transform.Find("ProgressBar").GetComponent<UIProgressBar>();
        // The bars start full, so nothing looks like it is on cooldown before the first update.
        _progress.value = 1;
        _targetInterval = Constants.Call_Base_Interval;

        _progress2 = transform.Find("ProgressBar2").GetComponent<UIProgressBar>();
        _progress2.value = 1;
        _targetInterval2 = Constants.Call_Base_Interval;

        _progress3 = transform.Find("ProgressBar3").GetComponent<UIProgressBar>();
        _progress3.value = 1;
        _targetInterval3 = Constants.Call_Base_Interval;

        _polishButton = transform.Find("PolishButton").GetComponent<UIButton>();
        EventDelegate.Add(_polishButton.onClick, _OnPolishClick);
        _polishCost = _polishButton.transform.Find("Cost").GetComponent<UILabel>();

        _waveButton = transform.Find("WaveButton").GetComponent<UIButton>();
        EventDelegate.Add(_waveButton.onClick, _OnAdvertiseClick);
        _waveCost = _waveButton.transform.Find("Cost").GetComponent<UILabel>();
    }

    public void ResetIntervalMultiplier() {
        _UpdateTargetInterval();
    }

    private void _UpdateTargetInterval() {

        // Player upgrades shorten the base interval and the dividend shrinks it further, but never
        // below the minimum; for example base 10, decrease 2 and dividend 2 give 4, which a
        // minimum of 5 raises to 5.
        _targetInterval = Mathf.Max(Constants.Call_Base_Interval_Minimum, (Constants.Call_Base_Interval - PlayerGlobals.Instance.GetCustomerCallDecrease()) / PlayerGlobals.Instance.GetCustomerCallDividend());
    }

    private void _ResetInterval()
    {
        _intervalValue = 0;
    }

    public bool IsPopupWaveActive() {
        return _popupWave.IsActive();
    }

    public void ResetInterval2Multiplier() {
        _UpdateTarget2Interval();
    }

    private void _UpdateTarget2Interval() {
        // The wave interval is the wave base minus the player's decrease, floored at the shared
        // minimum.
        _targetInterval2 = Mathf.Max(Constants.Call_Base_Interval_Minimum, Constants.Call_Base_WaveInterval - PlayerGlobals.Instance.GetWaveActionRateDecrease());
    }

    private void _ResetInterval2()
    {
        _intervalValue2 = 0;
    }

    public void ResetInterval3Multiplier() {
        _UpdateTarget3Interval();
    }

    private void _UpdateTarget3Interval() {
        // Same rule as the wave interval, using the polish base and the polish decrease.
        _targetInterval3 = Mathf.Max(Constants.Call_Base_Interval_Minimum, Constants.Call_Base_PolishInterval - PlayerGlobals.Instance.GetPolishActionRateDecrease());
    }

    private void _ResetInterval3()
    {
        _intervalValue3 = 0;
    }

    private void Update()
    {
            _UpdateProgress();
    }

    /// <summary>
    /// The two overlays are exclusive: showing the whole one hides the small one, and hiding it
    /// shows the small one.
    /// </summary>
    private void ShowDarkenWhole(bool b = true) {
        _darken.SetActive(b);
        if (b == true)
            _darkenSmall.SetActive(false);
        else {
            _darkenSmall.SetActive(true);
        }
    }

    private void _UpdateProgress()
    {

        // Targets are refreshed before accumulating so that upgrades bought elsewhere take effect
        // on the very next frame.
        _UpdateTargetInterval();
        _UpdateTarget2Interval();
        _UpdateTarget3Interval();

        _intervalValue += Time.deltaTime;
        _intervalValue2 += Time.deltaTime;
        _intervalValue3 += Time.deltaTime;

        // The bar shows the fraction of the target reached; for example 5 of 10 seconds gives 0.5.
        _progress.value = _intervalValue / (_targetInterval / 1);
        _progress2.value = _intervalValue2 / (_targetInterval2 / 1);
        _progress3.value = _intervalValue3 / (_targetInterval3 / 1);


        // Each button stays disabled until its timer reaches its target.
        if (_intervalValue >= _targetInterval)
        {
            _EnableButtonCall();
        }
        else
            _EnableButtonCall(false);

        if (_intervalValue2 >= _targetInterval2)
        {
            _EnableButtonWave();
        }
        else
            _EnableButtonWave(false);

        if (_intervalValue3 >= _targetInterval3)
        {
            _EnableButtonPolish();
        }
        else
            _EnableButtonPolish(false);

        // Recorded so _OnOpen can measure the time that passed since this update.
        _lastValue = Time.time;
    }

    private void _EnableButtonCall(bool enabled = true)
    {
        // The property is written only when it changes.
        if (_callCustomerButton.isEnabled != enabled)
            _callCustomerButton.isEnabled = enabled;
    }

    private void _EnableButtonWave(bool enabled = true)
    {
        if (_waveButton.isEnabled != enabled)
            _waveButton.isEnabled = enabled;
    }

    private void _EnableButtonPolish(bool enabled = true)
    {
        if (_polishButton.isEnabled != enabled)
            _polishButton.isEnabled = enabled;
    }

    private void _CheckButtons()
    {
        // Each button is enabled only if the player can currently afford that action's cost.
        _callCustomerButton.isEnabled = (!PlayerGlobals.Instance.HasEnoughGold(PlayerGlobals.Instance.GetCallCost())) ? false : true;
        _polishButton.isEnabled = (!PlayerGlobals.Instance.HasEnoughGold(PlayerGlobals.Instance.GetPolishCost())) ? false : true;
        _waveButton.isEnabled = (!PlayerGlobals.Instance.HasEnoughGold(PlayerGlobals.Instance.GetWaveCost())) ? false : true;
    }

    protected void _OnPolishClick()
    {

        // Clears any overlay message and switches to the small overlay before entering polish
        // mode; no gold is spent and no timer is reset here.
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false);
        ShowDarkenWhole(false);
        GuiGlobals.Instance.SetPolishMode(true);
    }

    protected void _OnCallCustomerClick()
    {

        // The darkening is shown before the payment, so it stays up even if SubtractGold fails.
        ShowDarkenWhole();
        // SubtractGold's result decides the path: on failure nothing else happens and the timer
        // keeps running.
        if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetCallCost()))
        {
            _CheckButtons();
            GuiGlobals.Instance.CallCustomer();
            _ResetInterval();

            // The close waits until the end of the frame, after CallCustomer has run.
            StartCoroutine(_DelayBack());
        }
    }

    protected void _OnAdvertiseClick()
    {

        ShowDarkenWhole();
        if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetWaveCost()))
        {
            _CheckButtons();
            _EnableButtonWave(false);
            _ResetInterval2();
            // The popup goes onto the GUI stack before it opens, so back navigation returns
            // through it.
            GuiGlobals.Instance.AddToStack(_popupWave);
            _popupWave.Open();
        }
    }

    public void ReceiveWaveCallback(string spriteName) {

        // The chosen sprite name is used both as the hero class id for the plural text and as the
        // character id for the face sprite; the message stays up for 6 seconds.
        GuiGlobals.Instance.RevealAuto(string.Format("Some {0} heard about your shop. Get ready for an influx of customers!", Constants.GetHeroClassStringPluralFromId(spriteName, false)), DataGlobals.Instance.GetCharacterDataById(spriteName).face_sprite, "Advertisement Success!", 6f);

        GuiGlobals.Instance.StartCustomerWave(spriteName);
    }


    IEnumerator _DelayBack()
    {
        yield return new WaitForEndOfFrame();
        Close();
    }

    public override void _OnOpen()
    {
        ShowDarkenWhole();
        // Costs are shown with thousands separators, for example 1500 as 1,500 in an English
        // locale.
        _callCustomerCost.text = string.Format("{0:n0}", PlayerGlobals.Instance.GetCallCost());
        _polishCost.text = string.Format("{0:n0}", PlayerGlobals.Instance.GetPolishCost());
        _waveCost.text = string.Format("{0:n0}", PlayerGlobals.Instance.GetWaveCost());

        _CheckButtons();
        // If the time that passed covers the part of the bar still remaining, the timer is set to
        // full; otherwise the time is added. For example, with a target of 10 and the bar at 0.4,
        // 6 seconds remain: 8 elapsed seconds fill the timer, while 3 only add 3.
        if (Time.time - _lastValue >= (1f - _progress.value) * _targetInterval)
            _intervalValue = _targetInterval;
        else
            _intervalValue += Time.time - _lastValue;

        if (Time.time - _lastValue >= (1f - _progress2.value) * _targetInterval2)
            _intervalValue2 = _targetInterval2;
        else
            _intervalValue2 += Time.time - _lastValue;

        if (Time.time - _lastValue >= (1f - _progress3.value) * _targetInterval3)
            _intervalValue3 = _targetInterval3;
        else
            _intervalValue3 += Time.time - _lastValue;

        // Other windows are closed after the timers are caught up and before this menu finishes
        // opening.
        GuiGlobals.Instance.CloseAllWindows();

        // The wave button and its bar are shown only once the customer wave unlock is done.
        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Customer_Wave) == true)
        {
            _waveButton.gameObject.SetActive(true);
            _progress2.gameObject.SetActive(true);
        }
        else
        {
            _waveButton.gameObject.SetActive(false);
            _progress2.gameObject.SetActive(false);
        }

        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag) == true)
        {
            _polishButton.gameObject.SetActive(true);
            _progress3.gameObject.SetActive(false);
        }
        else
        {
            _polishButton.gameObject.SetActive(false);
            _progress3.gameObject.SetActive(false);
        }

        // Base opening runs before the tutorial check, so the overlay appears over the opened
        // menu.
        base._OnOpen();

        // The polish tutorial runs only when polishing is unlocked but waves are not, it has not
        // been seen, at least one item is on display and tutorials are on.
        if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Customer_Wave) == false
            && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag) == true
            && PlayerGlobals.Instance.HasSeenTutorial("polish_tutorial") == false
            && PlayerGlobals.Instance.GetDisplayItemQuantity() > 0
            && GuiGlobals.Instance.IsTutorialOn())
        {
            // The shop stays paused until the overlay's callback unpauses it; on every other open
            // the shop is unpaused at once.
            GuiGlobals.Instance.PauseShop();
            GuiGlobals.Instance.ShowMessageOverlay("Clicking the [E68F8F]Polish Items[-] button from the Action menu puts you in Polish mode. For some gold, [B8F0FF]click an item[-] you want to shine to [E68F8F]increase earnings[-]. The shinier the item, the higher the bonus!", true, GuiGlobals.Instance.UnpauseShop, true);
        }
        else
            GuiGlobals.Instance.UnpauseShop();
    }

    IEnumerator _DelayPolishTutorial() {
        yield return new WaitForSeconds(7.0f);
        GuiGlobals.Instance.UnpauseShop();
    }

    public override void _OnClose()
    {
        // Closing always leaves polish mode and clears the overlay message, so no polish state
        // outlives the menu.
        GuiGlobals.Instance.SetPolishMode(false);
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false);
        _darkenSmall.SetActive(false);
        base._OnClose();
    }

    void OnDisable()
    {
        // Also clears the overlay when the object is disabled without going through _OnClose.
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false);
    }


}
