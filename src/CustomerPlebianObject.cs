/*
 * Drives a walking customer that may stop to buy from the bulk bin. Initialize reads character and
 * animator data and picks a random look. The customer then either enters from a screen edge or,
 * when called, drops from above with a purchase bonus. Each update moves the customer, and once it
 * passes a randomised point near the shop it rolls once on whether to enter. Entering runs a timed
 * coroutine that checks stock, rolls again, picks a bin item and tries to sell a few. Pokes raise
 * the bonus shared by both rolls, up to 80.
 */
using UnityEngine;

public class CustomerPlebianObject : CharacterObject
{

	/// <summary>
	/// Percentage points added to both the enter roll and the purchase roll; raised by pokes and by
	/// a call from the sky.
	/// </summary>
	protected int _tempPokeBonus;
	protected int _dirtDebuff;
	protected Coroutine _pokeCoroutine = null;

	/// <summary>
	/// Random extra distance, from 0 to 62.5, that shifts where along the walk the single enter
	/// decision is made.
	/// </summary>
	protected float _randDist = 0;
	protected string _currentMission = null;
	protected tk2dSprite _questColor;

	/// <summary>
	/// Bin item id picked for the current visit; null when GetRandomBinItem returned nothing.
	/// </summary>
	protected string _binItemWanted = null;

	public override void OnAwake()
	{
		base.OnAwake();

		// The Quest child must have Bulb and Item children, since Transform.Find returns null for
		// a missing name and the chained calls would then fail.
		_quest = transform.Find("Quest").gameObject;
		_questBulb = _quest.transform.Find("Bulb").gameObject;
		_questItem = _quest.transform.Find("Item").gameObject;
		_questItemSprite = _questItem.GetComponent<tk2dSprite>();
		_questAction = _quest.GetComponent<ButtonImageObject>();
		_questColor = _quest.GetComponent<tk2dSprite>();
	}

	public void Initialize(string id, GenericCallback<CharacterObject> near, GenericCallback<CharacterObject> destroy, bool isSpecial, bool isCalled=false, bool isScripted=false)
	{
		_id = id;
		_onNearShopCallback = near;
		_onDestroyCallback = destroy;

		CharacterData charData = DataGlobals.Instance.GetCharacterDataById(_id);
		string animatorName = charData.animator;
		string spriteName = charData.sprite;

		_heroClass = charData.hero_class;
		_heroGender = charData.gender;
		_heroDisplayName = charData.name;
		_heroFaceSpriteName = charData.face_sprite;

		AnimatorData aData = DataGlobals.Instance.GetAnimatorDataById(charData.animator);
		_isSpecial = isSpecial;

		// The random skin replaces the character's own animator and sprite names, so the clip and
		// sprite set below follow that skin.
		animatorName = aData.GetRandomSkin();
		spriteName = Constants.GetAnimatorSprite(animatorName);
		_clothing.SetSprite(_clothing.GetSpriteIdByName(aData.GetRandomClothing()));
		_hair.SetSprite(_clothing.GetSpriteIdByName(aData.GetRandomHair()));
		SetSkin(spriteName);

		_special.SetActive(false);

		tk2dSpriteAnimationClip clip = _animator.GetClipByName(animatorName);

		_sprite.SetSprite(_sprite.GetSpriteIdByName(spriteName));
		_randDist = Random.Range(0, 62.5f);
		if (!isCalled)
		{
			_DetermineStartPosition(clip);
		}
		else
		{
			// A called customer starts with an extra 50 to 74, because the upper bound of the int
			// Random.Range is exclusive.
			_tempPokeBonus += Random.Range(50, 75);
			_FallFromSky();
		}
	}

	public void TranslateBy(float valueX, float valueY)
	{
		transform.Translate(new Vector3(valueX, valueY, 0f));
	}

	void _DetermineStartPosition(tk2dSpriteAnimationClip clip)
	{
		// Random.Range(0, 2) returns 0 or 1, so each side is picked half the time; left-facing
		// customers start at x 400 and walk left.
		if (Random.Range(0, 2) < 1)
		{
			_facing = Constants.FacingDirection.Left;
			if (_isSpecial)
			{
				_startPosition = 400f;
				// Special customers walk at 6 to 8 times the base vector and others at 3 to 6
				// times, both scaled by the player's move-rate percentage.
				_vecMoveLeft *= PlayerGlobals.Instance.GetPercentMoveRate() * Random.Range(6f, 8f);
			}
			else
			{
				_startPosition = 400f;
				_vecMoveLeft *= PlayerGlobals.Instance.GetPercentMoveRate() * Random.Range(3f, 6f);
			}

			_sprite.FlipX = true;
			_hair.FlipX = true;
			_clothing.FlipX = true;
		}
		else
		{
			if (_isSpecial)
			{
				_vecMoveRight *= PlayerGlobals.Instance.GetPercentMoveRate() * Random.Range(6f, 8f);
			}
			else
			{
				_vecMoveRight *= PlayerGlobals.Instance.GetPercentMoveRate() * Random.Range(3f, 6f);
			}
		}

		// The same random value sets y (times 4) and z, so vertical placement and draw depth move
		// together; for example -30 gives y -120 and z -30.03.
		float newYPos = Random.Range(-40f, -20f);
		transform.Translate(_startPosition, newYPos * 4f, newYPos - 0.03f);
		gameObject.layer = LayerMask.NameToLayer("Characters");

		StartMoving(clip);
	}

	protected void _FallFromSky()
	{
		StopMoving();

		// Facing follows the landing x: at 0 or to the right of centre the customer walks left,
		// otherwise right, at 1 to 5 times the base speed.
		_startPosition = Random.Range(-50f, 50f);

		if (_startPosition >= 0f)
		{
			_facing = Constants.FacingDirection.Left;
			_vecMoveLeft *= Random.Range(1f, 5f);
			_sprite.FlipX = true;
			_hair.FlipX = true;
			_clothing.FlipX = true;
		}
		else
		{
			_vecMoveRight *= Random.Range(1f, 5f);
		}

		float newYPos = Random.Range(-40f, -20f);
		// The customer starts 250 units up and tweens down over one second to the same resting y
		// and z a walker gets; on landing it goes to the enter sequence with no roll.
		transform.Translate(_startPosition, 250f, newYPos - 0.03f);
		gameObject.layer = LayerMask.NameToLayer("Characters");

		TweenPosition pos = TweenPosition.Begin(gameObject, 1f, new Vector3(_startPosition, newYPos * 4f, newYPos - 0.03f));
		EventDelegate.Add(pos.onFinished, _DecideIfWillEnterShopCalled);
	}

	protected override void _OnUpdate()
	{
		_UpdateMovement();
		_UpdatePurchasing();
	}

	void FixedUpdate()
	{
	}

	protected void _UpdatePurchasing()
	{
		// The item display countdown runs only after _DelayEnterShop sets _countdownStarted; once
		// the threshold passes, the item hides and the walk resumes.
		if (!_countdownStarted)
		{
			return;
		}

		_thresholdCounter += Time.deltaTime;

		if (_thresholdCounter >= _threshold)
		{
			_countdownStarted = false;
			_thresholdCounter = 0f;

			HideItem();
			_ContinueMoving();
		}
	}

	protected void _UpdateMovement()
	{
		if (_isInShop)
		{
			return;
		}
		if (!_isMoving)
		{
			return;
		}

		if (_facing == Constants.FacingDirection.Right)
		{
			if (transform.position.x < 400f)
			{
				transform.Translate(_vecMoveRight * Time.deltaTime);

				if (!_hasDecided)
				{
					// Walking right, the decision point is x -50 minus the random distance, so -80
					// for a distance of 30; _hasDecided limits this to one roll per customer.
					if (transform.position.x > -50f - _randDist)
					{
						_isInShop = _DecideIfWillEnterShop();
					}
				}

				// Beyond 50 units past centre the quest marker is hidden.
				if (transform.position.x > 50f)
				{
					_quest.SetActive(false);
				}
			}
			else // over screen
			{
				// Going past x 400 on either side ends the customer through _OnDestroy.
				_OnDestroy();
			}
		}
		else if (_facing == Constants.FacingDirection.Left)
		{
			if (transform.position.x > -400f)
			{
				transform.Translate(_vecMoveLeft * Time.deltaTime);

				if (!_hasDecided)
				{
					if (transform.position.x < 50f + _randDist)
					{
						_isInShop = _DecideIfWillEnterShop();
					}
				}

				if (transform.position.x < -50f)
				{
					_quest.SetActive(false);
				}
			}
			else
			{
				_OnDestroy();
			}
		}
	}

	/// <summary>
	/// Entry point after a fall from the sky; it skips the chance roll and always starts the enter
	/// sequence.
	/// </summary>
	protected void _DecideIfWillEnterShopCalled()
	{
		StopMoving();

		_hasDecided = true;
		ShowText(DataGlobals.Instance.GetRandomSodDecideString(), 3f);
		StartCoroutine(_DelayEnterShop());
	}

	protected void _OnTryToBuyItemWanted(string id, int nBaseCost)
	{
		HideItem(); //turn off original item

		// The customer asks for 1 to 5 items, and RemoveBinItems decides whether that many can be
		// taken; if not, nothing is sold here.
		int nNum = Mathf.Clamp(Random.Range(1, 6), 1, 5);
		if (PlayerGlobals.Instance.RemoveBinItems(id, nNum))  // hard limit: only buy five
		{
			// The price is count times base cost times the bin sell factor, rounded; 3 items at 40
			// with a factor of 0.9 gives 108.
			int nCost = Mathf.RoundToInt(nNum * nBaseCost * PlayerGlobals.Instance.GetBinSellPercent());
			PlayerGlobals.Instance.AddGold(nCost);
			PlayerGlobals.Instance.AddItemSold(id, Constants.HeroClass.Plebian, nNum);
			PlayerGlobals.Instance.AddSessionItem(string.Format("{0} x{1}", DataGlobals.Instance.GetEquipmentById(id).name, nNum), nCost);
			GuiGlobals.Instance.AnimateBin(string.Format("^c0fdf+{0}G!", nCost));

			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.KACHING2);

			StartCoroutine(_ContinueMovingAfterDelay(DataGlobals.Instance.GetRandomSodYesString(), 2f, 3f));
			GuiGlobals.Instance.RevealAuto(string.Format("[E68F8F]{0}[-] bought x[f7ec1f]{1}[-] [E68F8F]{2}[-] for x[f7ec1f]{3}[-]!", _heroDisplayName, nNum, DataGlobals.Instance.GetEquipmentById(id).name, nCost), "qmark00", "Bulk Bin Purchase", 1.5f);
		}
	}

	/// <summary>
	/// Runs the shop visit once the customer has stopped. It waits 3 seconds, turns away if the bin
	/// is empty, then rolls purchase rate plus bonus. On success it waits again, picks a bin item
	/// and tries to buy it. Each wait is followed by _sync.
	/// </summary>
	protected System.Collections.IEnumerator _DelayEnterShop()
	{
		yield return new WaitForSeconds(3f);
		yield return _sync();

		EquipmentData eData = null;

		if (PlayerGlobals.Instance.GetBulkBinItemsTotalCount() <= 0) // no items!
		{
			yield return _sync();

			_isInShop = false;
			ForceShowEmotion(Constants.Emotions.Sad, false);
			ShowText(DataGlobals.Instance.GetRandomNoStockString(), 3f);
			if (!GuiGlobals.Instance.IsPaused())
			{
				StartMoving(null);
			}
		}
		else if (Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentPurchaseRate() + _tempPokeBonus)
		{
			_isInShop = true;

			// HACK - to not screw up positioning
			yield return new WaitForSeconds(1f);
			yield return _sync();

			_binItemWanted = PlayerGlobals.Instance.GetRandomBinItem();

			// The customer refuses when no item comes back or the bin sell percent is below the
			// plebian discount tolerance.
			if (_binItemWanted == null ||
				PlayerGlobals.Instance.GetBinSellPercent() < PlayerGlobals.Instance.GetPlebianDiscountTolerance())
			{
				if (!GuiGlobals.Instance.IsPaused())
				{
					StartCoroutine(_ContinueMovingAfterDelay(DataGlobals.Instance.GetRandomSodNoString(), 2f, 3f));
				}
				else
				{
					// While paused, no refusal coroutine starts and the customer only leaves the
					// shop state.
					_isInShop = false;
				}
			}
			else
			{
				eData = DataGlobals.Instance.GetEquipmentById(_binItemWanted);

				_itemCollider.SetItemAndSprite(_binItemWanted, eData.sprite);
				// Starts the countdown checked by _UpdatePurchasing before showing the item; the
				// buy attempt follows half a second later.
				_countdownStarted = true;
				ShowItem(_binItemWanted);

				yield return new WaitForSeconds(0.5f);
				yield return _sync();

				_OnTryToBuyItemWanted(_binItemWanted, eData.GetCost());
			}
		}
		else
		{
			yield return _sync();

			_isInShop = false;
			ForceShowEmotion(Constants.Emotions.Sad, false);
			ShowText(DataGlobals.Instance.GetRandomSodNoString(), 3f);
			if (!GuiGlobals.Instance.IsPaused())
			{
				StartMoving(null);
			}
		}
	}

	/// <summary>
	/// Rolls once against buy rate plus bonus, and on success stops and starts the visit coroutine.
	/// The result becomes _isInShop, which halts _UpdateMovement.
	/// </summary>
	bool _DecideIfWillEnterShop()
	{
		_hasDecided = true;

		if (Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentBuyRate() + _tempPokeBonus)
		{
			StopMoving();
			ShowText(DataGlobals.Instance.GetRandomSodDecideString(), 3f);
			StartCoroutine(_DelayEnterShop());

			return true;
		}

		return false;
	}

	public void OnPress(bool isPressed)
	{
		if (!GuiGlobals.Instance.IsActionAllowedMode())
		{
			return;
		}

		if (isPressed)
		{
		}
		else
		{
			// A customer that has already decided only answers with text and gains no bonus.
			if (_hasDecided)
			{
				ShowText(DataGlobals.Instance.GetRandomPokeString(false), 2f);
				return;
			}

			if (_pokeCoroutine != null) return;

			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.ALERT);
			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.Alert, this.gameObject.transform);
			_pokeCoroutine = StartCoroutine(_ContinueMovingAfterDelay(DataGlobals.Instance.GetRandomPokeString(true), 2f, 2f));
			PlayerGlobals.Instance.PokeCustomer();
			// Each poke adds 25 to 44, clamped to 80; from 60, an extra 30 gives 90, which is
			// stored as 80.
			_tempPokeBonus += Random.Range(25, 45);
			_tempPokeBonus = Mathf.Clamp(_tempPokeBonus, 0, 80);
		}
	}
}
