/*
 * Shows message popups one at a time and queues any that arrive while another is on screen. Reveal
 * and RevealAuto each build a popup from a prefab and give it a finish callback. Each popup is
 * then shown at once or enqueued, and Update shows the next queued popup whenever nothing is
 * showing. The _isShowing flag is the only gate: it is set when a popup is shown and cleared only
 * by OnFinishedReveal or OnFinishedRevealAuto, so the queue moves on only after the shown popup
 * calls back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; //Needed for Queue
using JsonFx.Json;
public class ContainerReveal : MonoBehaviour
{
    public GameObject ConversationItem;
    public GameObject PopupItem;
    public GameObject HiddenItem;
    private GameObject _darken;
    private GameObject _conversationPane;
    /// <summary>
    /// Popups built while another is showing wait here in arrival order.
    /// </summary>
    private Queue<ButtonReveal> _revealsQueue;
    private bool _isShowing;

    void Awake()
    {
        _darken = transform.Find("Panel/Darken").gameObject;
        _darken.SetActive(false);
        _conversationPane = transform.Find("ConversationPane").gameObject;
        _revealsQueue = new Queue<ButtonReveal>();
    }

    void Update()
    {
        if(_isShowing == true)
        {
            return;
        }
        if( _revealsQueue == null )
        {
            _revealsQueue = new Queue<ButtonReveal>();
        }
        if( _revealsQueue.Count > 0 )
        {
            // A queued popup is shown with the auto flag that SetAuto gave it in RevealAuto, but
            // always with 2.5 here; the delay passed to RevealAuto reaches it only through
            // SetAuto.
            ButtonReveal popup = _revealsQueue.Dequeue();
			popup.Show(popup.IsAuto(), 2.5f);
            _isShowing = true;
        }
    }

	public void Reveal( Constants.RevealMessageType type, string msg, string sprite, string title, string next_id, 
                       string reward = null )
    {
        GameObject tempPopup;
        if(type == Constants.RevealMessageType.Conversation)
        {
            tempPopup = NGUITools.AddChild(_conversationPane, ConversationItem);
        }
        else
        {
            tempPopup = NGUITools.AddChild(this.gameObject, PopupItem);
        }

        // A reward string needs the prefab to carry a ButtonPopup component as well as the
        // ButtonReveal.
        if (reward != null)
        {
            ButtonPopup butt = tempPopup.GetComponent<ButtonPopup>();
            butt.SetRewardInfo(reward);
        }

        ButtonReveal buttonReveal = tempPopup.GetComponent<ButtonReveal>();
        buttonReveal.SetNextId(next_id);
        buttonReveal.SetCallback( OnFinishedReveal );
        buttonReveal.SetPictureMessage(msg, sprite, title);

        // Only a manual popup that is shown at once darkens the screen and pauses the shop; a
        // queued one is enqueued and nothing else changes.
        if(_isShowing == false)
        {
            buttonReveal.Show(false, 2.5f);
            _isShowing = true;
            _darken.SetActive(true);

            if(GuiGlobals.Instance.IsPolishMode() == true)
                GuiGlobals.Instance.ShowActionMenu(false);
            GuiGlobals.Instance.PauseShop();
        }
        else
        {
            _revealsQueue.Enqueue(buttonReveal);
        }
    }

    public void RevealAuto( string msg, string sprite, string title, float delay)
    {
        GameObject tempPopup;

        tempPopup = NGUITools.AddChild(_conversationPane, HiddenItem);

        ButtonReveal buttonReveal = tempPopup.GetComponent<ButtonReveal>();
        buttonReveal.SetCallback( OnFinishedRevealAuto );
        buttonReveal.SetPictureMessage(msg, sprite, title);

        // An auto popup turns the darken panel off instead of on and leaves the shop running.
        if(_isShowing == false)
        {
            buttonReveal.Show(true, delay);
            _isShowing = true;
            _darken.SetActive(false);
        }
        else
        {
            buttonReveal.SetAuto(true, delay);
            _revealsQueue.Enqueue(buttonReveal);
        }
    }

    public void OnFinishedReveal()
    {
        // Both finish callbacks clear the gate so the next Update can dequeue; TrimExcess only
        // shrinks the queue's storage.
        _revealsQueue.TrimExcess();
        _isShowing = false;
        _darken.SetActive(false);
        
        GuiGlobals.Instance.UnpauseShop();
    }

    public void OnFinishedRevealAuto()
    {
        _revealsQueue.TrimExcess();
        _isShowing = false;
        _darken.SetActive(false);
    }
}
