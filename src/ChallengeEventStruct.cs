/// <summary>
/// Resolves a weekly affinity challenge. The mission found by this event's id supplies the message
/// text, and the player's evaluated count is compared with this week's target. Both outcomes reset
/// the affinity key, and only success also stores one affinity crystal.
/// </summary>
public class ChallengeEventStruct : EventStruct
{

	public ChallengeEventStruct(string id, Constants.EventCategory type, string desc, int d, int m = -1, int y = -1) :
	base(id, type, desc, d, m, y)
	{
		_Initialize(id, type, desc, d, m, y);
	}

	public override void FireEvent()
	{
		MissionData data = DataGlobals.Instance.GetMissionById(_id);

		int nCount = PlayerGlobals.Instance.EvaluateAffinityEvent();

		string strMessage = string.Format("{0} {1} {2}", data.sprite.ToLower(), nCount, data.RewardDesc);
		// A reward text that names a hero class changes the message to giving that many items to
		// that class.
		if (Constants.GetHeroClassEnum(data.RewardDesc) != Constants.HeroClass.None)
		{
			strMessage = string.Format("{0} {1} items to {2}s", data.sprite.ToLower(), nCount, data.RewardDesc);
		}

		// Meeting the target exactly counts as success, because only a strictly lower count fails.
		if (nCount < PlayerGlobals.Instance._thisWeeksAffinityValue)
		{ // failed
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.DEFEAT);
			GuiGlobals.Instance.RevealPopup(string.Format("[B7FFC1]ONOES![-] You were only able to {0} this week! You have failed the mission...Sorry T_T\n\nTry again next week? :D", strMessage), "MISSION FAILURE", "popup00");
			PlayerGlobals.Instance.ResetAffinityEventKey();
		}
		else
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.POSITIVE);
			GuiGlobals.Instance.RevealPopup(string.Format("[B7FFC1]YAY! [-]You were able to {0} in a week!\nYou've obtained an [E68F8F]Affinity Crystal[-]", strMessage), "MISSION SUCCESS!", "popup00");
			PlayerGlobals.Instance.AddItemToStorage("affinity_crystal00", 1);
			PlayerGlobals.Instance.ResetAffinityEventKey();
		}
	}
}
