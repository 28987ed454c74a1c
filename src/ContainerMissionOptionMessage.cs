/*
 * Offers two randomly chosen affinity missions on the ok and back buttons and records the one the
 * player picks. The description labels and callbacks are set in _OnStart, so RandomizeMissions
 * must run after that; it returns false when fewer than two missions are available. Disabling the
 * window clears both ids and descriptions and restores the default button titles.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ContainerMissionOptionMessage : ContainerSimpleOptionMessage
{
    private UILabel _mission1Text;
    private UILabel _mission2Text;
    private string id1;
    private string id2;
    public override void _OnStart()
    {
        base._OnStart();
        _mission1Text = _okButton.transform.Find("Desc").GetComponent<UILabel>();
        _mission2Text = _backButton.transform.Find("Desc").GetComponent<UILabel>();

        // Both buttons pick a mission: ok takes the first one and back takes the second.
        _okCallback = _OnM1Clicked;
        _backCallback = _OnM2Clicked;
    }

    public bool RandomizeMissions ()
    {
        List<string> missions = PlayerGlobals.Instance.GetRandomAffinityEvents(2);
        // With fewer than two missions, the ids and labels from the previous call stay as they
        // were.
        if (missions.Count < 2)
        {   
            return false;
        }
        id1 = missions[0];
        id2 = missions[1];

        _mission1Text.text = DataGlobals.Instance.GetMissionById(id1).GetUpdatedDesc();
        _mission2Text.text = DataGlobals.Instance.GetMissionById(id2).GetUpdatedDesc();
        // The deadline shows the month name of the upcoming Friday and its day number plus one,
        // e.g. a Friday on the 14th shows 15.
        SetMessage(string.Format("Choose a mission! Achieve the goal or you will perish\nDeadline: [B8FFC1]{0} {1} {2}[-]\n",
            Constants.GetMonthName(PlayerGlobals.Instance.GetUpcomingFriday().Month), 
            PlayerGlobals.Instance.GetUpcomingFriday().Day + 1, 
            " - Sunday AM"));
        return true;
    }
	//so every sunday you get 2 new mission possibilities to pick from, the DEADLINE (upcoming friday) and the description.
    protected void _OnM1Clicked()
    {
        Debug.Log (id1);
        PlayerGlobals.Instance.SetAffinityEventAndText(id1);
        //mission 1
    }

    protected void _OnM2Clicked()
    {
        Debug.Log (id2);
        PlayerGlobals.Instance.SetAffinityEventAndText(id2);
        //mission 2
    }

    public override void OnDisable()
    {
        id1 = null;
        id2 = null;
        // The null checks cover the window being disabled before _OnStart has found the labels.
        if (_mission1Text != null) _mission1Text.text = string.Empty;
        if (_mission2Text != null) _mission2Text.text = string.Empty;
        SetTitles("Mission 1", "Mission 2");
    }

    public override void _OnBack()
    {
        base._OnBack();
        // After the base back handling, the window is deactivated directly, because _OnClose here
        // only deactivates the object and does not call the base close.
        _OnClose();
    }

    public override void _OnClose()
    {
		if (gameObject != null)
				gameObject.SetActive (false);
    }
		
}
