/*
 * Drives a clickable sprite that drifts across the screen and rewards or penalises the player when
 * tapped. Initialize must be called after Awake. It plays the clip named by the id, picks a random
 * side, height and speed, adds a collider and starts movement. _OnUpdate then applies that
 * movement each frame until the object passes x = ±400 and is handed to _OnDestroy. OnPress turns
 * each accepted release into gold, a gift, a loss or nothing, depending on the click count, and
 * the emotion coroutine it starts clears _hasCoroutine so the next click is accepted.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent( typeof( tk2dSprite ) )]
[RequireComponent( typeof( tk2dSpriteAnimator ) )]
public class ClickableObject : BaseObject
{
	protected string _id;

	protected Constants.ClickableType _clickableType;
	/// <summary>
	/// Counts accepted releases; OnPress uses it to pick the reward tier.
	/// </summary>
	protected int _timesClicked;
	/// <summary>
	/// True while an emotion is showing; OnPress ignores presses until _ShowEmotion clears it.
	/// </summary>
	protected bool _hasCoroutine = false;

	protected tk2dSprite _sprite;
	protected tk2dSpriteAnimator _animator;

	protected GameObject _emotion;
	protected tk2dSprite _emoSprite;
	protected Vector3 _emotionLoc;

	protected GameObject _quest;
	protected GameObject _questItem;
	protected tk2dSprite _questItemSprite;
	protected tk2dSprite _questColor;
	protected ButtonImageObject _questAction;

	protected GameObject _item;
	protected tk2dSprite _itemSprite;

	protected bool _isMoving;

	protected Constants.FacingDirection _facing;

	/// <summary>
	/// Per-frame steps; _DetermineStartPosition scales the one for the chosen side.
	/// </summary>
	protected Vector3 _vecMoveRight = new Vector3(0.07f, 0, 0);
	protected Vector3 _vecMoveLeft = new Vector3(-0.07f, 0, 0);
	protected float _startPosition = -400f;
	/// <summary>
	/// Screen point of the object, set in OnAwake and recomputed from the current position each
	/// time gold text is shown.
	/// </summary>
	protected Vector3 _worldPosition = Vector3.zero;

	/// <summary>
	/// When set, _OnDestroy hands the object to this callback instead of calling Destroy.
	/// </summary>
	protected GenericCallback<ClickableObject> _onDestroyCallback;

	private void Awake()
	{
		OnAwake();
	}

	public virtual void OnAwake()
	{
		_sprite = this.GetComponent<tk2dSprite>();
		_animator = this.GetComponent<tk2dSpriteAnimator>();

		// Children are found by exact name; a missing Emoticon, Quest, Quest/Item, ItemBg or
		// ItemBg/Graphic child makes the lookup throw.
		_emotion = this.transform.Find("Emoticon").gameObject;
		_emoSprite = _emotion.GetComponent<tk2dSprite>();
		_emotionLoc = _emotion.transform.localPosition;

		_quest = this.transform.Find("Quest").gameObject;
		_questItem = _quest.transform.Find("Item").gameObject;
		_questItemSprite = _questItem.GetComponent<tk2dSprite>();
		_questAction = _quest.GetComponent<ButtonImageObject>();
		_questColor = _quest.GetComponent<tk2dSprite>();

		_item = this.transform.Find("ItemBg").gameObject;
		_itemSprite = _item.transform.Find("Graphic").GetComponent<tk2dSprite>();

		_worldPosition = this.transform.localPosition;
		_worldPosition = this.transform.TransformPoint( _worldPosition );
		_worldPosition = Camera.main.WorldToScreenPoint( _worldPosition );
		_worldPosition.z = 0;

	}

	private void _DetermineStartPosition( tk2dSpriteAnimationClip clip )
	{
		// Integer Range(0, 2) gives 0 or 1, so each side is equally likely. The left branch starts
		// at x = 400 and flips the sprite; the right branch keeps _startPosition at -400 and
		// leaves _facing unchanged.
		if ( UnityEngine.Random.Range(0, 2) < 1)
		{
			_facing = Constants.FacingDirection.Left;
			_startPosition = 400f;
			// The step is multiplied in place by the player's move-rate percentage times a random
			// 3 to 6, so the scaling compounds if this runs more than once.
			_vecMoveLeft *= PlayerGlobals.Instance.GetPercentMoveRate() * UnityEngine.Random.Range(3f, 6f);
			_sprite.FlipX = true;
		}
		else 
		{
			_vecMoveRight *= PlayerGlobals.Instance.GetPercentMoveRate() * UnityEngine.Random.Range(3f, 6f);
		}

		// Flying objects get a height of 20 to 160; Ground replaces it with -200 to -120.
		float yPos = UnityEngine.Random.Range(20f,160f);
		switch ( _clickableType )
		{
			case Constants.ClickableType.Ground:
				yPos = UnityEngine.Random.Range(-200f, -120f);
				break;
			default:
				break;
		}

		BoxCollider collider = this.gameObject.AddComponent<BoxCollider>();
		collider.center = new Vector3( 0, 16, 0 );
		collider.size = new Vector3( 32, 36, 16 );
		// z is a tenth of the height, e.g. y = 100 gives z = 10, so depth order follows screen
		// height.
		transform.Translate(_startPosition, yPos, yPos / 10 );
		this.gameObject.layer = LayerMask.NameToLayer( "Characters" );
		StartMoving( clip );
	}

	/// <summary>
	/// Call once, right after creation: it needs _animator from OnAwake, and each run of
	/// _DetermineStartPosition adds a collider and rescales the step vectors.
	/// </summary>
	public void Initialize( string id, Constants.ClickableType cType, GenericCallback<ClickableObject> destroy = null, Constants.ClickableType type = Constants.ClickableType.Flying )
	{
		_id = id;
		_onDestroyCallback = destroy;
		_clickableType = cType;

		tk2dSpriteAnimationClip clip = _animator.GetClipByName( _id );
		_animator.Play( clip );

		_DetermineStartPosition( clip );
	}

	private void Update()
	{
		_OnUpdate();
	}
	protected virtual void _OnUpdate()
	{
		// Movement is a fixed step per frame. Once x passes 400 going right or -400 going left,
		// the object goes to _OnDestroy; stopped or paused objects skip all of this.
		if ( !_isMoving )
		{
			return;
		}

		if ( _facing == Constants.FacingDirection.Right )
		{
			if ( transform.position.x < 400 )
			{
				transform.Translate(_vecMoveRight);
			}
			else
			{
				_OnDestroy();
			}
		}
		else if ( _facing == Constants.FacingDirection.Left )
		{
			if ( transform.position.x > -400 )
			{
				transform.Translate(_vecMoveLeft);
			}
			else
			{
				_OnDestroy();
			}
		}
	}

	public void TranslateBy(float valueX, float valueY)
	{
		transform.Translate(new Vector3(valueX, valueY, 0));
	}

	public void TranslateXBy(float valueX)
	{
		transform.Translate(new Vector3(valueX, 0, 0));
	}

	/// <summary>
	/// Resumes only when the game is not paused; otherwise OnUnPause restarts it.
	/// </summary>
	protected void _ContinueMoving()
	{
		if ( !GuiGlobals.Instance.IsPaused() )
		{
			StartMoving();
		}
	}

	public virtual void OnPause()
	{
		StopMoving();
	}

	public virtual void OnUnPause()
	{
		StartMoving();
	}

	public override void _OnDestroy()
	{
		// Stops the emotion coroutine so it cannot run after teardown; a set callback then
		// replaces Destroy.
		StopAllCoroutines();
		if ( _onDestroyCallback != null )
		{
			_onDestroyCallback( this );
		}
		else
		{
			Destroy( this.gameObject );
		}
	}

	public void StartMoving( tk2dSpriteAnimationClip clip = null )
	{
		if ( clip == null )
		{
			_animator.Play();
		}
		else
		{
			_animator.Play( clip );
		}

		_isMoving = true;
	}

	/// <summary>
	/// Pauses 0.5 s, stays stopped for delay seconds, then resumes unless the game is paused.
	/// </summary>
	protected IEnumerator _ContinueMovingAfterDelay( string msg, float delay=2f, float msgDelay=3f )
	{
		yield return new WaitForSeconds( 0.5f );
		StopMoving();
		yield return new WaitForSeconds( delay );
		_ContinueMoving();
	}

	public void ContinueMoving()
	{
		_ContinueMoving();
	}

	public void ContinueMoving( Constants.Emotions emo )
	{
		// The emotion plays while the object keeps moving.
		StartCoroutine( _ShowEmotion( emo, 3f ) );
		_ContinueMoving();
	}

	public void ShowEmotion( Constants.Emotions emo )
	{
		StartCoroutine( _ShowEmotion( emo, 3f ) );
	}

	public void ShowRandomeEmotion()
	{

	}

	public void StopMoving()
	{
		if ( _animator == null )
		{
			HelperGlobals.Instance.SendMessage( string.Format( "Animator [{0}] is null.", _id ), Constants.DebugType.Error );
			return;
		}

		_animator.StopAndResetFrame();
		_isMoving = false;
	}

	private void OnDestroy()
	{

	}

	private IEnumerator _ShowEmotion( Constants.Emotions emo, float time=3f )
	{
		// Marks a click in progress; it is cleared after time seconds at the end, which re-enables
		// OnPress.
		_hasCoroutine = true;

		bool show = true;

		// Unknown emotions, including the Wink and Shady used by OnPress, leave the sprite
		// unchanged and the emoticon hidden, but still run the wait below.
		switch ( emo )
		{
			case Constants.Emotions.Bargain:
				_emoSprite.SetSprite( "emoticon_bargain" );
				break;
			case Constants.Emotions.Disgust:
				_emoSprite.SetSprite( "emoticon_disgust" );
				break;
			case Constants.Emotions.Shock:
				_emoSprite.SetSprite( "emoticon_shock" );
				break;
			case Constants.Emotions.Happy:
				_emoSprite.SetSprite( "emoticon_happy" );
				break;
			case Constants.Emotions.Tear:
				_emoSprite.SetSprite( "emoticon_tear" );
				iTween.MoveBy( _emotion, iTween.Hash( "y", -3f, "time", time, "easetype", "easeOutCirc", "oncompletetarget", this.gameObject, "oncomplete", "_ResetEmoSprite" ) );
				break;
			default:
				show = false;
				break;
		}

		// Bargain, Disgust and Shock rise 10 units, Tear sinks 3 in the switch, and Happy stays
		// still.
		if ( show && emo != Constants.Emotions.Tear && emo != Constants.Emotions.Happy )
		{
			iTween.MoveBy( _emotion, iTween.Hash( "y", 10f, "time", time, "easetype", "easeOutCirc", "oncompletetarget", this.gameObject, "oncomplete", "_ResetEmoSprite" ) );
		}

		if ( show )
		{
			_emotion.SetActive( true );
		}

		// After the wait, the emoticon and any gift graphic shown by OnPress are hidden together.
		yield return new WaitForSeconds( time );
		_emotion.SetActive( false );
		_hasCoroutine = false;
		_item.SetActive( false );

	}

	protected void _ResetEmoSprite()
	{
		_emotion.transform.localPosition = _emotionLoc;
	}

	public void OnPress( bool isPressed )
	{
		// Presses during an emotion are dropped; only a release (isPressed false) counts as a
		// click.
		if ( _hasCoroutine )
		{
			return;
		}

		if ( !isPressed )
		{
			_hasCoroutine = true;
			_timesClicked++;

			// Recorded as Flying regardless of _clickableType.
			PlayerGlobals.Instance.AddTotalClickablesClicked( Constants.ClickableType.Flying );

			int goldvalue = 5;

			// Clicks 2 to 4 roll 0 to 99: below 15 is a gift, 15 to 74 gives gold, and 75 or above
			// costs gold.
			if ( _timesClicked >= 2 && _timesClicked < 5 )
			{
				int random = UnityEngine.Random.Range(0, 100);
				// gift
				if  (random < 15 )
				{
					string gift = PlayerGlobals.Instance.GetRandomGiftForClickable();

					// The gift is shown only if one exists and storage accepts it; otherwise the
					// object reacts with disgust and nothing is added.
					if ( gift != null && PlayerGlobals.Instance.AddItemToStorage( gift, 1 ) )
					{
						EquipmentData data = DataGlobals.Instance.GetEquipmentById( gift );
						_itemSprite.SetSprite( data.sprite );
						_item.SetActive( true );
						GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.CelebrateEffectSmall, _item.transform);
						GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.COLLECT, 1);
						ShowEmotion( Constants.Emotions.Wink );
					}
					else
					{
						ShowEmotion( Constants.Emotions.Disgust );
					}
				}
				else if (random < 75)
				{
					if (random > 98)
					{
						ShowEmotion( Constants.Emotions.Shock );
						goldvalue = 100;
					}
					else
					{
						// Gold is 1 to 14; above world level 3 it is 2 up to level times 5 minus
						// 1, e.g. level 4 gives 2 to 19.
						goldvalue = UnityEngine.Random.Range(1, 15);
						if (GuiGlobals.Instance.GetCurrentWorldLevel() > 3)
						{
							goldvalue = UnityEngine.Random.Range(2, GuiGlobals.Instance.GetCurrentWorldLevel() * 5);
						}
						ShowEmotion( Constants.Emotions.Happy );
					}
					PlayerGlobals.Instance.AddGold( goldvalue );
					_worldPosition = Camera.main.WorldToScreenPoint(transform.position);
					_worldPosition.z = 0;
					GuiGlobals.Instance.ShowAnimatedText( string.Format( "^c0fdf+{0}G", goldvalue ), _worldPosition, 1f);
				}
				else
				{
					//bad things
					ShowEmotion( Constants.Emotions.Disgust );
					// Loss is 1 to 9; above level 3 it is multiplied by the level and capped at
					// 25, e.g. 7 at level 4 gives 28, clamped to 25. It is taken only if the
					// player can afford it.
					goldvalue = Mathf.Max(1, UnityEngine.Random.Range(1, 10));
					if (GuiGlobals.Instance.GetCurrentWorldLevel() > 3)
					{
						goldvalue = Mathf.Clamp(goldvalue * GuiGlobals.Instance.GetCurrentWorldLevel(), 1, 25);
					}
					if ( PlayerGlobals.Instance.HasEnoughGold(goldvalue) )
					{
						PlayerGlobals.Instance.SubtractGold( goldvalue, false );
						_worldPosition = Camera.main.WorldToScreenPoint(transform.position);
						_worldPosition.z = 0;
						GuiGlobals.Instance.ShowAnimatedText( string.Format( "^cf00f-{0}G", goldvalue ), _worldPosition, 1f);
					}
				}
			}
			else if ( _timesClicked < 2 )
			{
				ShowEmotion( Constants.Emotions.Bargain );
				// First click: gold from 1 up to 10 times the world level minus 1, clamped to 1 to
				// 100; e.g. level 2 gives 1 to 19.
				goldvalue = UnityEngine.Random.Range(1, 10 * GuiGlobals.Instance.GetCurrentWorldLevel());  
				goldvalue = Mathf.Clamp(goldvalue, 1, 100);
				PlayerGlobals.Instance.AddGold( goldvalue );
				_worldPosition = Camera.main.WorldToScreenPoint(transform.position);
				_worldPosition.z = 0;
				GuiGlobals.Instance.ShowAnimatedText( string.Format( "^c0fdf+{0}G", goldvalue ), _worldPosition, 1f);
			}
			else
			{
				// Fifth and later clicks give nothing; Shady still runs _ShowEmotion, which clears
				// _hasCoroutine.
				ShowEmotion( Constants.Emotions.Shady );
			}
			// Every accepted click plays a sound: a chirp for ground objects, a whoosh otherwise.
			switch ( _clickableType )
			{
				case Constants.ClickableType.Ground:
					GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CHIRP, 0);
					break;
				case Constants.ClickableType.Flying:
				default:
					GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.WHOOSH, 0);
					break;
			}
		}
	}
}
