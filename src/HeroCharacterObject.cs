/*
 * Makes the shop hero react to presses while the shop is running: releases often show a random
 * thought, and after enough thoughts a tear.
 */
using UnityEngine;

public class HeroCharacterObject : CharacterObject
{
	int _pressCount = 0;
	int _tearCount = 0;

	public HeroCharacterObject()
	{

	}

	public void Initialize()
	{

	}

	void OnStart()
	{
		_pressCount = 0;
		_tearCount = 0;
	}

	public void OnPress(bool isPressed)
	{
		// Thoughts come while the shop sells (setup keeps the shop paused).
		if (!GuiGlobals.Instance.IsWorldStarted() ||
			GuiGlobals.Instance.IsPaused() ||
			GuiGlobals.Instance.IsSetupMode())
		{
			return;
		}

		if (isPressed)
		{
		}
		else
		{
			// The limit is drawn again on every release, so a tear follows a varying number of
			// thoughts; it then resets the press count and adds to _tearCount.
			if (_pressCount > DataGlobals.Instance.GetRandomHeroThoughtCount())
			{
				ShowTear();
				_pressCount = 0;
				_tearCount++;
			}
			else
			{
				// Half of releases show a thought, and only when no text is already showing; only
				// shown thoughts count.
				if (Random.Range(0, 100) < 50 && !_textSprite.gameObject.activeSelf)
				{
					ShowRandomHeroText();
					_pressCount++;
				}
			}
		}
	}

	public void ShowRandomHeroText()
	{
		ShowText(DataGlobals.Instance.GetRandomHeroThoughtString(), 2f);
	}

	public void ShowHeroEmo(Constants.Emotions emo, string msg = "Yay, a customer! :D")
	{
		ShowEmotion(emo);
		ShowText(msg, 3f, false);
	}

	public void ShowHeroText(string msg = "Yay, a customer! :D")
	{
		ShowEmotion(Constants.Emotions.Happy);
		ShowText(msg, 3f, false);
	}

	public void ShowTear()
	{
		ShowEmotion(Constants.Emotions.Tear);
	}
}
