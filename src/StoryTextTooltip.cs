/*
 * Tooltip that plays story beats: the ending achievement text followed by a keep-playing or
 * main-menu choice, a manager-unlock announcement, and a contest score reveal. Each public Show
 * method writes its text, then a coroutine waits and hands off to a GuiGlobals message or
 * transition. For contests, ShowScore starts a rolling number that Update redraws each frame.
 * _WaitToStopMessage then settles the number, pays the reward and advances one day.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class StoryTextTooltip : ButtonExtraTooltip
{
	private int _finalScore;
	private bool _stopMessage=true;

	void Update()
	{
		// dont' wanna do the fun display stuff until the text has completed
		if(_text.color.a < 1)
			return;
		
		// dont' continue if todays event isn't the contest
		if(GuiGlobals.Instance.GetMode() != Constants.MenuButton.Contest)
			return;
		
		string prependText = "Your Final Score is:\n";
		
		if(GuiGlobals.Instance.GetMode() == Constants.MenuButton.Contest)
		{
			// While the number is rolling, int Random.Range excludes its upper bound, so a score
			// of 100 shows values from 1 to 109. Once stopped, the real score is shown.
			if(!_stopMessage)
				_text.text = string.Format("{0}{1}", prependText, UnityEngine.Random.Range(1,_finalScore+10));
			else
				_text.text = string.Format("{0}{1}", prependText, _finalScore);
		}
	}
	

	
	public void ShowEndingText(Constants.Badge badgeType)
	{
		string badgeDescription = DataGlobals.Instance.GetBadgeDescription(badgeType);
		// The badge description and upper-cased badge name are built now, but the option message
		// appears only after _EndEndingText waits 1.75 seconds.
		StartCoroutine(_EndEndingText(badgeType, string.Format("AWESOME! Your shop has been thriving!\n[F2D8CDFF]{0}[-]\n\nYou have earned the [FFD035FF]{1}[-] Achievement!",
		                                                       badgeDescription,
		                                                       Constants.GetBadgeString(badgeType).ToUpper())));
	}

	IEnumerator _EndEndingText(Constants.Badge badgeType, string otherText)
	{
		yield return new WaitForSeconds(1.75f);

		GuiGlobals.Instance.ShowEndingOptionMessage(otherText,
		                                            badgeType,
		                                            "Keep Playing",
		                                            "Go To Main Menu",
		                                            true,
		                                            new VoidCallback(_OnKeepPlaying),
		                                            new VoidCallback(_OnGoToMain));

		GuiGlobals.Instance.EnableNowBadgesButtons();
		Hide();
	}

	/// <summary>
	/// Both ending choices autosave and run the same transition. They differ only in what runs
	/// next: ending the shop cutscene or restarting the game.
	/// </summary>
	protected void _OnKeepPlaying()
	{
		GuiGlobals.Instance.ShowTransitionGameOver2(GuiGlobals.Instance.EndShopCustscene);
		PlayerGlobals.Instance.AutoSaveExternal();
	}

	protected void _OnGoToMain()
	{
		GuiGlobals.Instance.ShowTransitionGameOver2(GuiGlobals.Instance.RestartGame);
		PlayerGlobals.Instance.AutoSaveExternal();
	}
	
	public void ShowManageText(List<string> heroClasses)
	{
		// Expects at least one id. Names join as "A", "A and B" or "A, B, and C" for one, two or
		// three ids.
		CharacterData cd = DataGlobals.Instance.GetCharacterDataById(heroClasses[0]);
		string names = cd.name;
		for(int i=1; i<heroClasses.Count; i++)
		{
			cd = DataGlobals.Instance.GetCharacterDataById(heroClasses[i]);
			if(i == heroClasses.Count-1)
			{
				if(heroClasses.Count == 2)
					names += string.Format(" and {0}", cd.name);
				else
					names += string.Format(", and {0}", cd.name);
			}
			else
				names += string.Format(", {0}", cd.name);
		}
		
		_text.text = string.Format("{0} can now be selected to manage an owned shop!", names);
		
		// The announcement stays up for 8 seconds, then the hire message replaces it and the
		// tooltip hides.
		_UpdateTooltip(0.98f);
		
		string plural = string.Empty;
		if(heroClasses.Count > 1)
			plural = "s";

		StartCoroutine(_EndManageText(plural));
	}

	IEnumerator _EndManageText(string plural)
	{
		yield return new WaitForSeconds(8f);
		GuiGlobals.Instance.ShowSimpleMessage(string.Format("[ffcc33]Hooray![-]\nNew manager{0} now available for hire!", plural), true, new VoidCallback(GuiGlobals.Instance.EndShopCustscene), null);
		Hide();		
	}
	
	public void ShowScore(int finalScore)
	{
		// Sets the score and starts the roll before the coroutine runs. Update draws only once the
		// text is fully opaque and the mode is Contest.
		_stopMessage = false;
		_finalScore = finalScore;
		_UpdateTooltip(1f);

		StartCoroutine(_WaitToStopMessage());
	}

	IEnumerator _WaitToStopMessage()
	{
		yield return new WaitForSeconds(5f);
		_stopMessage = true;
		DecorationEventStruct ev = GuiGlobals.Instance.GetTodaysEvent() as DecorationEventStruct;
		string message = "Sorry, you didn't make the score :(\nTry again next year!";
		
		// The first win of a contest whose reward is a fixture gives that fixture and marks the
		// contest completed. Any other winning score pays 2,000 gold and leaves the contest
		// unmarked.
		if(_finalScore >= ev.GetPointsNeeded())
		{
			string giftText = null;
			if(!PlayerGlobals.Instance.HasCompletedContest(ev.Key))
			{
				RewardData rd = DataGlobals.Instance.GetRewardData(ev.Reward);
				if(rd.GetCategory() == Constants.RewardCategory.Fixture)
				{
					giftText = string.Format(" a {0}", DataGlobals.Instance.GetFixtureById(rd.GetId()).name);
					PlayerGlobals.Instance.AddShelfToStorage(PlayerGlobals.Instance.ConvertFixtureToStruct(rd.GetId(),1));
				}
			}
			
			if(giftText == null)
			{
				PlayerGlobals.Instance.AddGold(2000);
				giftText = "2,000 Gold";
			}
			else
				PlayerGlobals.Instance.CompleteContest(ev.Key);
			
			message = string.Format("Congratulations! You made the score!\nYou received {0}!", giftText);
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE, 0);
			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.CelebrateEffect, transform);
		}
		else
		{
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.DEFEAT, 0);
		}
		
		// After a 2-second pause one day passes, and dismissing the result message ends the shop
		// cutscene.
		yield return new WaitForSeconds(2f);
		PlayerGlobals.Instance.PassDays(1);
		GuiGlobals.Instance.ShowSimpleMessage(message, true, new VoidCallback(GuiGlobals.Instance.EndShopCustscene), null);		
	}	
}
