/*
 * Shows a mission dialog with a title, message, reward text, face sprite and reward sprite. It is
 * filled either from mission data looked up by id or from explicit strings. The ok button runs an
 * optional callback and then closes the window. A back callback, when set, runs in place of the
 * base back behaviour, and opening the window pauses the shop and switches the menu mode to
 * Mission.
 */
using System;
using UnityEngine;

public class ContainerMissionMessage : ContainerSimpleMessage
{
    string _id = null;
    UILabel _labelTop;
    UILabel _labelBot;
    UISprite _spriteFace;
    UISprite _spriteReward;
    protected VoidCallback _backCallback;
    protected VoidCallback _okCallback;

    protected UIButton _okButton;
    public override void _OnAwake()
    {
        base._OnAwake();

		// All widgets are found by fixed child names under this window.
		_okButton = transform.Find("OkButton").GetComponent<UIButton>();
		EventDelegate.Add(_okButton.onClick, _OnOk);
		_labelTop = transform.Find("LabelTop").GetComponent<UILabel>();
		_labelBot = transform.Find("LabelBot").GetComponent<UILabel>();
		_spriteFace = transform.Find("Face").GetComponent<UISprite>();
		_spriteReward = transform.Find("Object").GetComponent<UISprite>();
    }

    public void SetOkCallback(VoidCallback cb)
    {
        _okCallback = cb;
    }

    public void SetNoCallback(VoidCallback cb)
    {
        _backCallback = cb;
    }

    protected void _OnOk()
    {
        if (_okCallback != null)
        {
            _okCallback();
        }
        // Close runs whether or not a callback is set, and only after the callback has returned.
        Close();
    }

    public void SetTitles (string t1, string t2)
    {
        _okButton.transform.Find("Label").GetComponent<UILabel>().text = t1;
        // _backButton comes from the base class; each title goes to the Label child of its button.
        _backButton.transform.Find("Label").GetComponent<UILabel>().text = t2;
    }

    public override void _OnBack()
    {
        // When a back callback is set, base._OnBack is skipped entirely, so anything it would do
        // is left to the callback.
        if (_backCallback != null)
        {
            _backCallback();
        }
        else
        {
            base._OnBack();
        }
        
    }

    public override void _OnClose()
    {
        base._OnClose();
    }

    public override void _OnOpen()
    {
        GuiGlobals.Instance.PauseShop();
        GuiGlobals.Instance.SetMode(Constants.MenuButton.Mission);
        _id = null;
        base._OnOpen();
    }

	/// <summary>
	/// Looks the mission up by id and fills the widgets from its title, message and rewards.
	/// </summary>
	public void SetInfo (string mId, string faceSprite, string rewardSprite)
	{
        _id = mId;
        MissionData data = DataGlobals.Instance.GetMissionById(_id);
        _labelTop.text = data.GetTitle();
        SetMessage(data.GetMessage());
        _labelBot.text = data.GetRewards();
        _spriteFace.spriteName = faceSprite;
        // A null reward sprite keeps whatever sprite the widget already shows.
        if(rewardSprite != null)
        {
            _spriteReward.spriteName = rewardSprite;
        }
	}

    public void SetInfo(string title, string message, string rewards, string faceSprite, string rewardSprite)
    {
        _labelTop.text = title;
        SetMessage(message);
        _labelBot.text = rewards;
        _spriteFace.spriteName = faceSprite;
        if (rewardSprite != null)
        {
            _spriteReward.spriteName = rewardSprite;
        }
    }
}
