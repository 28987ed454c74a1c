/*
 * Drives a tk2d-sprite character that walks, dresses itself from hair, clothing and skin sprites,
 * and shows speech bubbles, emoticons and a held item above its head. OnAwake runs from Awake and
 * caches child objects found by name. It must finish before the other methods run, since they use
 * those references. Movement here is only animation plus a flag: StartMoving and StopMoving toggle
 * the animator and _isMoving, and _OnUpdate is an empty hook for subclasses. Text, emotions and
 * delayed resumes run as coroutines, and _OnDestroy cancels all of them before handing the object
 * to a destroy callback, if one is set.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( tk2dSprite ) )]
[RequireComponent( typeof( tk2dSpriteAnimator ) )]
public class CharacterObject : BaseObject
{
	protected string _id;
	protected ShelfItemObject _itemWanted;
	protected tk2dSprite _sprite;
	protected tk2dSpriteAnimator _animator;
	protected tk2dSprite _hair;
	protected tk2dSprite _clothing;
	protected tk2dSprite _accessory;
	protected GameObject _special;
	protected GameObject _emotion;
	protected tk2dSprite _emoSprite;
	protected GameObject _quest;
	protected GameObject _questBulb;
	protected GameObject _questItem;
	protected tk2dSprite _questItemSprite;
	protected ButtonImageObject _questAction;
	/// <summary>
	/// Last outfit id with any trailing gender letter stripped; SetHair reads it to decide whether
	/// the hair is hidden.
	/// </summary>
	protected string _hackCloth;
	/// <summary>
	/// Rest position of the emoticon, captured in OnAwake; _ResetEmoSprite restores it after a
	/// tween has moved the emoticon.
	/// </summary>
	protected Vector3 _emotionLoc;

	protected tk2dSlicedSprite _textSprite;
	protected tk2dTextMesh _textMesh;

	protected tk2dSlicedSprite _itemBg;
	protected tk2dSprite _itemGraphic;
	protected ButtonImageObject _itemCollider;

	protected bool _isSpecial = false;
	protected bool _isMoving = false;

	protected Constants.FacingDirection _facing;

	protected Constants.HeroClass _heroClass;
	protected Constants.Gender _heroGender;
	protected string _heroDisplayName;
	protected string _heroFaceSpriteName;

	protected Vector3 _vecMoveRight = new Vector3( 5.5f, 0, 0 );
	protected Vector3 _vecMoveLeft = new Vector3( -5.5f, 0, 0 );
	protected float _startPosition = -400f;

	/// <summary>
	/// Screen-space point with z cleared, computed once in OnAwake; _ShowEmotion uses it to place
	/// the tip announcement.
	/// </summary>
	protected Vector3 _worldPosition = Vector3.zero;
	protected float _threshold = 5f;

	protected bool _hasDecided = false;

	protected bool _isInShop = false;
	protected bool _countdownStarted = false;
	protected float _thresholdCounter = 0f;

	protected GenericCallback<CharacterObject> _onNearShopCallback;

	/// <summary>
	/// When set, _OnDestroy passes the object to this callback instead of destroying it, so the
	/// callback decides the object's fate.
	/// </summary>
	protected GenericCallback<CharacterObject> _onDestroyCallback;

	private void Awake()
	{
		OnAwake();
	}

	public virtual void OnAwake()
	{
		// The child lookups below use Transform.Find by exact name; a missing child makes Find
		// return null, and the following GetComponent or gameObject access throws, aborting the
		// rest of setup.
		_sprite = this.GetComponent<tk2dSprite>();
		_animator = this.GetComponent<tk2dSpriteAnimator>();
		_hair = this.transform.Find( "Hair" ).GetComponent<tk2dSprite>();
		_clothing = this.transform.Find( "Clothing" ).GetComponent<tk2dSprite>();
		_textSprite = this.transform.Find( "TextBg" ).GetComponent<tk2dSlicedSprite>();
		_textMesh = _textSprite.transform.Find( "TextMesh" ).GetComponent<tk2dTextMesh>();
		// Bubble and held item start hidden until ShowText or ShowItem is called.
		HideText();
		_special = this.transform.Find( "Special" ).gameObject;
		_emotion = this.transform.Find( "Emoticon" ).gameObject;
		_emoSprite = _emotion.GetComponent<tk2dSprite>();
		_emotionLoc = _emotion.transform.localPosition;
		_itemBg = this.transform.Find( "ItemBg" ).GetComponent<tk2dSlicedSprite>();
		_itemGraphic = _itemBg.transform.Find( "Graphic" ).GetComponent<tk2dSprite>();
		_itemCollider = _itemBg.transform.GetComponent<ButtonImageObject>();
		HideItem();

		// Converts the local position to world space through this transform, then to screen
		// pixels; depth is zeroed so the point works as a 2D GUI position.
		_worldPosition = this.transform.localPosition;
		_worldPosition = this.transform.TransformPoint( _worldPosition );
		_worldPosition = Camera.main.WorldToScreenPoint( _worldPosition );
		_worldPosition.z = 0;
	}

	public void SetGraphicNonSpecial( string hair, string clothing, string skin )
	{
		_clothing.SetSprite( clothing );
		_hair.SetSprite( hair );

		// the base transform is the skin
		string skinSprite = Constants.GetAnimatorSprite( skin );
		_sprite.SetSprite( skinSprite );
	}

	public bool IsSpecial()
	{
		return _isSpecial;
	}

	public string GetFaceSpriteString()
	{
		return _heroFaceSpriteName;
	}

	protected virtual void _OnUpdate()
	{
	}

	/// <summary>
	/// _quest is never assigned in this class, so it must be set before this is called or reading
	/// activeSelf throws.
	/// </summary>
	protected bool _IsQuestHappening()
	{
		return _quest.activeSelf;
	}

	private void Update()
	{
		_OnUpdate();
	}

	public void RefreshGraphicAutomatically()
	{
		// Dresses the character in the player's own saved hair, hair colour, outfit and skin.
		SetGraphicManually( PlayerGlobals.Instance.GetSelfHair(),
		                    PlayerGlobals.Instance.GetSelfHairColor(),
		                    PlayerGlobals.Instance.GetSelfClothing(),
		                    PlayerGlobals.Instance.GetSelfSkin() );
	}

	public void SetGraphicManually( string hairId, Color32 colorId, string outfitId, string skinId )
	{
		// Only hair and clothing are re-fetched if empty; SetSkin still needs _sprite and
		// _animator from OnAwake.
		if ( _hair == null)
		{
			_hair = this.transform.Find( "Hair" ).GetComponent<tk2dSprite>();
		}
		if ( _clothing == null )
		{
			_clothing = this.transform.Find( "Clothing" ).GetComponent<tk2dSprite>();
		}

		// Clothing must be set first, because SetHair reads the _hackCloth value that SetClothing
		// stores.
		SetClothing( outfitId );
		SetHair( hairId, colorId );
		SetSkin( skinId );
	}

	private void SetHair( string hairId, Color32 colorId )
	{
		_hair.SetSprite( _hair.GetSpriteIdByName( hairId ) );
		string checkClothing = _hackCloth;
		// If _hackCloth is not a decoration id, it is treated as a sprite name and mapped to its
		// outfit id; if that also yields no decoration data, the HideHair call below throws.
		if (DataGlobals.Instance.GetDecorationData( checkClothing ) == null)
		{
			checkClothing = DataGlobals.Instance.FindOutfitIdBySprite( _hackCloth );
		}

		// Outfits whose data hides hair keep the hair colour with alpha 0, making the hair
		// invisible; otherwise alpha is 255.
		if ( DataGlobals.Instance.GetDecorationData( checkClothing ).HideHair() )
		{
			_hair.color = new Color32(colorId.r, colorId.g, colorId.b, 0);
		}
		else
		{
			_hair.color = new Color32(colorId.r, colorId.g, colorId.b, 255);
		}
	}

	protected void SetSkin( string skinId )
	{
		// skin sprite
		_sprite.SetSprite( _sprite.GetSpriteIdByName(skinId) );

		// The animation clip is chosen from the skin id so the walk cycle matches the skin sprite.
		string animId = Constants.GetAnimatorByString( skinId );
		tk2dSpriteAnimationClip clip = _animator.GetClipByName( animId );

		// play clip
		_animator.Play( clip );
	}

	private void SetClothing( string clothId )
	{
		_hackCloth = clothId;
		// Strips a gender letter after an underscore, e.g. "cloak_M" becomes "cloak_"; only the
		// letter goes. An id shorter than two characters throws here. The sprite is still set from
		// the unmodified clothId.
		if (_hackCloth[_hackCloth.Length-2] == '_')
		{
			if (_hackCloth[_hackCloth.Length-1] == 'F' || _hackCloth[_hackCloth.Length-1] == 'M')
			{
				_hackCloth = _hackCloth.Remove(_hackCloth.Length-1);
			}
		}

		_clothing.SetSprite( _clothing.GetSpriteIdByName( clothId ) );
	}

	protected void _ContinueMoving()
	{
		// Leaving the shop is recorded even while paused; movement then waits for OnUnPause.
		_isInShop = false;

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
		// Pending text, emotion and resume coroutines are stopped so none of them touch the object
		// after teardown.
		StopAllCoroutines();

		if ( _isSpecial )
		{
			// Special heroes are removed from PlayerGlobals' on-screen record by class and gender.
			PlayerGlobals.Instance.RemoveHeroFromScreen( _heroClass, _heroGender );
		}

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

		// A 32 by 32 collider is added on the first start only, making the character hit-testable;
		// later calls find it and skip this.
		if ( this.gameObject.GetComponent<BoxCollider>() == null )
		{
			BoxCollider collider = this.gameObject.AddComponent<BoxCollider>();
			collider.center = new Vector3( 0, 0, 0 );
			collider.size = new Vector3( 32, 32, 0.2f );
		}
	}

	protected IEnumerator _ContinueMovingAfterDelay( string msg, float delay=2f, float msgDelay=3f )
	{
		// After 0.5 s the message appears and walking stops; after delay seconds the character
		// resumes unless paused. msgDelay is the bubble's lifetime, so with the defaults the 3 s
		// bubble outlasts the 2 s stop.
		yield return new WaitForSeconds( 0.5f );
		ShowText( msg, msgDelay );
		StopMoving();
		yield return new WaitForSeconds( delay );
		_ContinueMoving();
	}

	public void ContinueMoving( string msg )
	{
		if ( msg != null )
		{
			ShowText( msg, 3f );
		}
		_ContinueMoving();
	}

	public void ContinueMoving( Constants.Emotions emo )
	{
		// The emotion plays alongside the walk: the character resumes at once, not after the 2.5 s
		// emotion ends.
		StartCoroutine( _ShowEmotion( emo, 2.5f ) );
		_ContinueMoving();
	}

	public void ShowEmotion( Constants.Emotions emo )
	{
		// Snapping the emoticon back first keeps an unfinished tween's offset from adding to the
		// new one.
		_ResetEmoSprite();
		StartCoroutine( _ShowEmotion( emo ) );
	}

	public void ForceShowEmotion( Constants.Emotions emo, bool respond = false )
	{
		_ResetEmoSprite();
		StartCoroutine( _ForceShowEmotion( emo, respond ) );
	}

	public void StopMoving()
	{
		if ( _animator == null )
		{
			HelperGlobals.Instance.SendMessage( string.Format( "Animator [{0}] is null.", _id ), Constants.DebugType.Error );
			return;
		}

		// StopAndResetFrame returns the sprite to the clip's first frame rather than leaving it on
		// the frame it stopped on.
		_animator.StopAndResetFrame();
		_isMoving = false;
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Waits for _sync after the delay before hiding, whereas _ForceHideText hides as soon as its
	/// delay ends.
	/// </summary>
	private IEnumerator _ResetText( float f )
	{
		yield return new WaitForSeconds( f );
		yield return _sync();
		HideText();
	}

	private IEnumerator _ForceHideText( float f )
	{
		yield return new WaitForSeconds( f );
		HideText();
	}

	public void ForceHideText( float f = 2f )
	{
		StartCoroutine( _ForceHideText( f ) );
	}

	public void HideText()
	{
		_textMesh.text = string.Empty;
		_textSprite.gameObject.SetActive( false );
	}

	public void ShowText( string msg, float secs = 3, bool showEmo = false )
	{
		// showEmo turns the emoticon on or off together with the bubble.
		_emotion.SetActive( showEmo );

		_textMesh.text = msg;
		Bounds bounds = _textMesh.GetEstimatedMeshBoundsForString( msg );
		// Bubble size comes from the estimated text bounds: width doubles max.x, which is the full
		// width when the text is centred on x = 0, plus 4 padding; height is max.y plus 4. E.g.
		// max 30 by 8 gives a 64 by 12 bubble.
		_textSprite.dimensions = new Vector2( (bounds.max.x * 2) + 4, bounds.max.y + 4 );
		_textSprite.gameObject.SetActive( true );
		// Each call starts its own hide timer and none are cancelled, so an earlier call's timer
		// can hide this text before secs have passed.
		StartCoroutine( _ResetText( secs ) );
	}

	/// <summary>
	/// Same as ShowText, except its timer hides the text right after secs without the _sync wait.
	/// </summary>
	public void ForceShowText( string msg, float secs = 3, bool showEmo = false )
	{
		_emotion.SetActive( showEmo );

		_textMesh.text = msg;
		Bounds bounds = _textMesh.GetEstimatedMeshBoundsForString( msg );
		_textSprite.dimensions = new Vector2( (bounds.max.x * 2) + 4, bounds.max.y + 4 );
		_textSprite.gameObject.SetActive( true );
		StartCoroutine( _ForceHideText( secs ) );
	}

	private IEnumerator _ShowEmotion( Constants.Emotions emo, float time=2.5f )
	{
		bool show = true;
		string msg = null;
		
		// Lifetime of the floating caption, shorter than the emoticon's own time.
		float msgTime = 0.75f;

		switch ( emo )
		{
			case Constants.Emotions.Bargain:
				_emoSprite.SetSprite( "emoticon_bargain" );
				msg = "What a bargain!";
				break;
			case Constants.Emotions.Disgust:
				_emoSprite.SetSprite( "emoticon_disgust" );
				msg = "Ew, dirty!";
				break;
			case Constants.Emotions.Shock:
				_emoSprite.SetSprite( "emoticon_shock" );
				msg = "Omg, expensive!";
				break;
			case Constants.Emotions.Happy:
				_emoSprite.SetSprite( "emoticon_happy" );
			
				// Happy pays the player's flat tip, if any, and announces it with the hero class
				// name at the screen point from OnAwake; with no tip, only the sprite changes.
				int flatTip = PlayerGlobals.Instance.GetFlatTip();
				if ( flatTip > 0 )
				{
					PlayerGlobals.Instance.AddGold( flatTip );
					msg = string.Format( "^cf09fHere's a tip!" );
					GuiGlobals.Instance.ShowAnimatedText( string.Format( "{0} tipped ^c0f0f+{1}G!", _heroClass.ToString(), flatTip ), _worldPosition, 1.75f );
				}
				break;
			case Constants.Emotions.Tear:
				_emoSprite.SetSprite( "emoticon_tear" );
				// Tear sinks the emoticon 3 units instead of raising it; the tween's oncomplete
				// calls _ResetEmoSprite to restore the rest position.
				iTween.MoveBy( _emotion, iTween.Hash( "y", -3f, "time", time, "easetype", "easeOutCirc", "oncompletetarget", this.gameObject, "oncomplete", "_ResetEmoSprite" ) );
				msg = string.Format( "..." );
				break;
			default:
				show = false;
				break;
		}

		// Only Bargain, Disgust and Shock get the 10-unit rise, activation and caption here; Tear
		// and Happy skip this block.
		if ( show && emo != Constants.Emotions.Tear && emo != Constants.Emotions.Happy )
		{
			iTween.MoveBy( _emotion, iTween.Hash( "y", 10f, "time", time, "easetype", "easeOutCirc", "oncompletetarget", this.gameObject, "oncomplete", "_ResetEmoSprite" ) );
			_emotion.SetActive( true );
			if ( msg != null )
			{
				GuiGlobals.Instance.ShowAnimatedText( msg, HelperGlobals.Instance.GetLocalShopWorldToScreen( _emotion.transform ), msgTime );
			}
		}

		// In every case, including unknown emotions, the emoticon is hidden after time seconds.
		yield return new WaitForSeconds( time );
		_emotion.SetActive( false );
	}

	private IEnumerator _ForceShowEmotion( Constants.Emotions emo, bool respond, float time = 3f )
	{
		// Unlike _ShowEmotion, every emotion gets a sprite here, with the happy icon as the
		// fallback, and no gold or caption is involved.
		switch ( emo )
		{
			case Constants.Emotions.Disgust:
				_emoSprite.SetSprite( "emoticon_disgust" );
				break;

			case Constants.Emotions.Shock:
				_emoSprite.SetSprite( "emoticon_shock" );
				break;

			case Constants.Emotions.Bargain:
				_emoSprite.SetSprite( "emoticon_bargain" );
				break;

			case Constants.Emotions.Cool:
				_emoSprite.SetSprite( "emoticon_cool" );
				break;

			case Constants.Emotions.Nerd:
				_emoSprite.SetSprite( "emoticon_nerd" );
				break;

			case Constants.Emotions.Sad:
				_emoSprite.SetSprite( "emoticon_sad" );
				break;

			case Constants.Emotions.Shady:
				_emoSprite.SetSprite( "emoticon_shady" );
				break;

			case Constants.Emotions.Wink:
				_emoSprite.SetSprite( "emoticon_wink" );
				break;

			case Constants.Emotions.Blush:
				_emoSprite.SetSprite( "emoticon_blush" );
				break;

			case Constants.Emotions.Tear:
				_emoSprite.SetSprite( "emoticon_tear" );
				break;

			default:
				_emoSprite.SetSprite( "emoticon_happy" );
				break;
		}

		// Rises 24 units with easeOutQuint over time seconds; _ResetEmoSprite then returns it to
		// rest.
		iTween.MoveBy( _emotion, iTween.Hash( "y", 24f, "time", time, "easetype", "easeOutQuint", "oncompletetarget", this.gameObject, "oncomplete", "_ResetEmoSprite" ) );
		_emotion.SetActive( true );
		yield return new WaitForSeconds( time );
		_emotion.SetActive( false );

		// Integer Random.Range excludes the upper bound, so values run 0 to 98 and 50 of those 99
		// pass: a response is spoken on roughly half of the calls that have respond set.
		if ( respond && Random.Range( 0, 99 ) < 50 )
		{
			GuiGlobals.Instance.SpeakChild( emo, DataGlobals.Instance.GetRandomHeroResponseString() );
		}
	}

	protected void _ResetEmoSprite()
	{
		_emotion.transform.localPosition = _emotionLoc;
	}

	public void HideItem()
	{
		// Guards against use before OnAwake has found ItemBg; the problem is logged instead of
		// thrown.
		if ( _itemBg == null )
		{
			HelperGlobals.Instance.SendMessage( string.Format( "Trying to hide an item [{0}][{1}] that does not exist", _id, _itemGraphic ), Constants.DebugType.Error );
			return;
		}

		_itemBg.gameObject.SetActive( false );
	}

	public void ShowItem( string id )
	{
		// If GetEquipmentById returns null for the id, reading data.sprite throws.
		EquipmentData data = DataGlobals.Instance.GetEquipmentById( id );
		_itemGraphic.spriteId = _itemGraphic.GetSpriteIdByName( data.sprite );
		_itemBg.gameObject.SetActive( true );
	}

	public Constants.HeroClass GetHeroClass()
	{
		return _heroClass;
	}

	public Constants.Gender GetHeroGender()
	{
		return _heroGender;
	}
}
