/*
 * Loads the music tracks and sound effect clips from Resources and plays them through three audio
 * sources: one for music and two for effects. A music request maps an enum value to a preloaded
 * track. That track replaces the music source's clip and starts only when the global music setting
 * is on. Effect requests look up their clip in a table filled in Start, so effects can be played
 * only after Start has run. Layer 0 effects go to the first effect source and every other layer
 * goes to the second, where error sounds are held back while it is playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicController : MonoBehaviour
{
	/// <summary>
	/// Holds the current track; its clip is also what _PlayMusic compares against to avoid
	/// restarting the same track.
	/// </summary>
	public AudioSource musicSource;
	/// <summary>
	/// Effect source used for layer 0 requests, where effects overlap freely.
	/// </summary>
	public AudioSource efxSource;
	/// <summary>
	/// Effect source for every nonzero layer; error sounds sent here are dropped while it is
	/// playing.
	/// </summary>
	public AudioSource efxSource2;
	
	/// <summary>
	/// Preloaded tracks, one per Constants.Music case handled in PlayMusic; each is null if its
	/// resource is missing or is not an AudioClip.
	/// </summary>
	AudioClip _menu;
	AudioClip _town;
	AudioClip _battle;
	AudioClip _boss;
	AudioClip _lol;
	AudioClip _hausu;
	AudioClip _story;

	/// <summary>
	/// Maps each effect enum value to its clip; it is created empty in Awake and filled in Start,
	/// so a lookup before Start finds no key.
	/// </summary>
	public Dictionary<Constants.SoundEffect, AudioClip> _soundEffects; 

	private void Awake()
	{
		// Loading in Awake has the tracks ready before any Start method of objects present at
		// scene load can request music.
		_menu = Resources.Load("Music/menu") as AudioClip;
		_town = Resources.Load("Music/town") as AudioClip;
		_battle = Resources.Load("Music/battle") as AudioClip;
		_boss = Resources.Load("Music/boss") as AudioClip;
		_lol = Resources.Load("Music/lol") as AudioClip;
		_hausu = Resources.Load("Music/hausu") as AudioClip;
		_story = Resources.Load("Music/story") as AudioClip;

		// Created here rather than in Start so the field is not null once Awake has run, even
		// though it stays empty until Start.
		_soundEffects = new Dictionary<Constants.SoundEffect, AudioClip>();
	}

	void Start () 
	{

		// Dictionary.Add throws on a repeated key, so each enum value may appear only once in this
		// list; a missing resource adds a null clip instead of failing.
		_soundEffects.Add(Constants.SoundEffect.CLICK, Resources.Load("Sounds/click") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.HIT, Resources.Load("Sounds/hit") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.DEFEND, Resources.Load("Sounds/defend") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.HEAL, Resources.Load("Sounds/heal") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.DEFEAT, Resources.Load("Sounds/defeat") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.SHINY, Resources.Load("Sounds/shiny") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.TING, Resources.Load("Sounds/ting") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.WARP, Resources.Load("Sounds/warp") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.ALERT, Resources.Load("Sounds/alert") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.SMASH, Resources.Load("Sounds/smash") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.SPARKLE, Resources.Load("Sounds/sparkle") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.KACHING, Resources.Load("Sounds/kaching") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.KACHING2, Resources.Load("Sounds/kaching2") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.SPLASH, Resources.Load("Sounds/splash") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.WHOOSH, Resources.Load("Sounds/whoosh") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.CONSTRUCTION, Resources.Load("Sounds/construction") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.LAZER, Resources.Load("Sounds/lazer") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.PRIZE_FAST, Resources.Load("Sounds/prize_fast") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.PRIZE_FASTER, Resources.Load("Sounds/prize_faster") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.PRIZE_SLOW, Resources.Load("Sounds/prize_slow") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.IDEA, Resources.Load("Sounds/idea") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.UGH, Resources.Load("Sounds/ugh") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.DEMOLISH, Resources.Load("Sounds/demolish") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.TUNNEL, Resources.Load("Sounds/tunnel") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.SQUEAK, Resources.Load("Sounds/squeak") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.JUMP, Resources.Load("Sounds/jump") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.DROP, Resources.Load("Sounds/drop") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.BUMP, Resources.Load("Sounds/bump") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.COLLECT, Resources.Load("Sounds/collect") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FANFARE, Resources.Load("Sounds/fanfare") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FANFARE2, Resources.Load("Sounds/fanfare2") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FANFARE3, Resources.Load("Sounds/fanfare3") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.POSITIVE, Resources.Load("Sounds/positive") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.ACHIEVEMENT, Resources.Load("Sounds/achievement") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.ERROR_SHORT, Resources.Load("Sounds/error_short") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.ERROR, Resources.Load("Sounds/error") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.SUCCESS, Resources.Load("Sounds/success") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.CHIRP, Resources.Load("Sounds/chirp") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FOREBODING, Resources.Load("Sounds/foreboding") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.GAMEOVER, Resources.Load("Sounds/gameover") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.WIND, Resources.Load("Sounds/wind") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.THUNDER, Resources.Load("Sounds/thunder") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.CHIRP2, Resources.Load("Sounds/chirp2") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.STREAM, Resources.Load("Sounds/stream") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FOREST, Resources.Load("Sounds/forest") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.CHATTER, Resources.Load("Sounds/chatter") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.CHATTER2, Resources.Load("Sounds/chatter2") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.CHATTER3, Resources.Load("Sounds/chatter3") as AudioClip);
		// On this line and several later ones, the key and the file name differ (CHATTER_MED loads
		// chatter_medium), so paths must be checked against the resource folder rather than the
		// enum name.
		_soundEffects.Add(Constants.SoundEffect.CHATTER_MED, Resources.Load("Sounds/chatter_medium") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.POWERUP, Resources.Load("Sounds/powerup") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FIREBALL, Resources.Load("Sounds/fireball") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FRIEND_BUFF, Resources.Load("Sounds/friendbuff") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FIREBOLT, Resources.Load("Sounds/firebolt") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FHIT_1, Resources.Load("Sounds/friendhit_short") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FHIT_2, Resources.Load("Sounds/friendhit_short2") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FHIT_3, Resources.Load("Sounds/friendhit_short3") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FRIEND_GLIDE, Resources.Load("Sounds/friendglide") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FRIEND_JUMP, Resources.Load("Sounds/friendjump") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FRIEND_BELL, Resources.Load("Sounds/friendbell") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FRIEND_ESCAPE, Resources.Load("Sounds/friendescape") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.FRIEND_ESCAPE2, Resources.Load("Sounds/friendescape2") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.DESTROY, Resources.Load("Sounds/destroy") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.POSITIVISH, Resources.Load("Sounds/positivish") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.ERRORISH, Resources.Load("Sounds/errorish") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.APPARATE, Resources.Load("Sounds/apparate") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.POOF1, Resources.Load("Sounds/poof1") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.DISTANT, Resources.Load("Sounds/distant") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.LOVELY, Resources.Load("Sounds/lovely") as AudioClip);
		_soundEffects.Add(Constants.SoundEffect.ERROR_LONG, Resources.Load("Sounds/error_long") as AudioClip);
	}

	/// <summary>
	/// Turning on calls Play only when the source is idle, so repeated calls don't restart the
	/// track; turning off stops playback but keeps the clip assigned, so the next turn-on plays
	/// that same track from its start.
	/// </summary>
	public void ToggleMusic(bool turnOn)
	{
		if(turnOn)
		{
			if(!musicSource.isPlaying)
				musicSource.Play();
		}
		else
		{
			musicSource.Stop();
		}
	}

	/// <summary>
	/// Applies the same on/off rule to both effect sources; Play here starts whatever clip is
	/// assigned to each source, which is separate from the one-shot clips PlaySoundEffect sends.
	/// </summary>
	public void ToggleSound(bool turnOn)
	{
		if(turnOn)
		{
			if(!efxSource.isPlaying)
				efxSource.Play();
			if(!efxSource2.isPlaying)
				efxSource2.Play();
		}
		else
		{
			efxSource.Stop();
			efxSource2.Stop();
		}
	}

	/// <summary>
	/// Enum values without a case fall through the switch and leave the current music unchanged.
	/// </summary>
	public void PlayMusic(Constants.Music music)
	{
		switch(music)
		{
		case Constants.Music.MENU:
			_PlayMusic(_menu);
			break;

		case Constants.Music.TOWN:
			_PlayMusic(_town);
			break;

		case Constants.Music.BATTLE:
			_PlayMusic(_battle);
			break;

		case Constants.Music.BOSS:
			_PlayMusic(_boss);
			break;

		case Constants.Music.HAUSU:
			_PlayMusic(_hausu);
			break;

		case Constants.Music.STORY:
			_PlayMusic(_story);
			break;

		case Constants.Music.LOL:
			_PlayMusic(_lol);
			break;
		}
	}

	/// <summary>
	/// Called by name from the iTween set up in FadeCurrentMusic, once per tween step, with the
	/// interpolated volume.
	/// </summary>
	private void _UpdateVolume(float f)
	{
		if(musicSource != null)
		{
			musicSource.volume = f;
		}
	}

	//fadeout Music
	public void FadeCurrentMusic(float fSeconds)
	{
		// Tweens the music volume from its present value to 0 over fSeconds without stopping
		// playback, and does nothing when no clip is assigned. The track keeps playing silently
		// and stays assigned, so a later _PlayMusic with the same clip returns early and the
		// volume stays at 0.
		if(musicSource.clip != null)
		{
			iTween.ValueTo(gameObject, iTween.Hash("from", musicSource.volume, "to", 0.0f, "time", fSeconds, "onupdate", "_UpdateVolume"));
		}
	}
	
	private void _PlayMusic(AudioClip music)
	{
		// Returning when the clip is already assigned keeps a repeated request from restarting the
		// track; it also skips the volume reset below.
		if(musicSource.clip == music)
			return;

		// The clip is assigned even when music is off, so a later ToggleMusic(true) plays the most
		// recently requested track.
		musicSource.clip = music;

		// Setting the volume to 0.6 here undoes any earlier fade, because FadeCurrentMusic leaves
		// the source at 0.
		if(GuiGlobals.Instance.IsMusicOn())
		{
			//set volumn
			musicSource.volume = 0.6f;
			musicSource.Play();
		}
	}

	public void PlaySoundEffect(Constants.SoundEffect sfx, int layer)
	{
		// With sound off, the call returns before the lookup, so an unknown key causes no error in
		// that case.
		if(!GuiGlobals.Instance.IsSoundOn())
			return;

		//look up
		AudioClip bCrit = _soundEffects[sfx];
			
		// The lookup above throws KeyNotFoundException for a value not added in Start, including
		// on any call made before Start. Any layer value other than 0, negatives included, routes
		// to the second source.
		if(layer == 0)
		{
			efxSource.PlayOneShot(bCrit);
		}
		else
		{
			//don't play any error
			if(sfx == Constants.SoundEffect.ERROR_LONG || sfx == Constants.SoundEffect.ERROR_SHORT || sfx == Constants.SoundEffect.ERROR)
			{
				// Only the three error effects are checked: they are dropped while the second
				// source is busy, and other effects on this layer always play.
				if(efxSource2.isPlaying)
					return;
			}

			//play it
			efxSource2.PlayOneShot(bCrit);
		}
	}
}
