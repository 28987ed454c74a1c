/*
 * Runs one walking shop customer, from setup to leaving. Initialize chooses the character data and
 * gives it either a random generic look or a fixed special animator. It then places the character
 * in one of three ways: a scripted cutscene, a random walk-in from one side, or a drop from above.
 * Each update moves the customer sideways until it passes a trigger zone near the centre, where
 * _DecideIfWillEnterShop runs once and may grant unlocks, offer a quest or gift bubble, or roll a
 * chance to enter. When the customer enters, _DelayEnterShop rolls again, shows the wanted item
 * and queues the purchase, while _UpdatePurchasing times the display out. _tempPokeBonus is raised
 * by pokes and drops, and it feeds both buy rolls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CustomerCharacterObject : CharacterObject {
	/// <summary>
	/// Percentage points added to both buy rolls. Pokes raise it by 25 to 44 and clamp it to 0..80,
	/// dropping in adds 50 to 74, and _DelayEnterShop adds 30. Only the poke path clamps the value.
	/// </summary>
	protected int _tempPokeBonus;
	protected int _dirtDebuff;
	/// <summary>
	/// Handle of the poke reaction coroutine; while it is non-null, OnPress ignores further pokes.
	/// </summary>
	protected Coroutine _pokeCoroutine;
	/// <summary>
	/// Random extra width of the trigger zone, from 0 to 62.5, so customers decide at different
	/// spots. With 20, a right-walker decides past x -70 and a left-walker below x 70.
	/// </summary>
	protected float _randDist;
	/// <summary>
	/// Mission id picked when the quest bubble is pressed and read by the accept flow; it is null
	/// when no mission was found.
	/// </summary>
	protected string _currentMission;
	/// <summary>
	/// Tint of the Quest object, flipped between two colours by _UpdateQuestButton.
	/// </summary>
	protected tk2dSprite _questColor;

	public CustomerCharacterObject() { }
	
	/// <summary>
	/// The object needs Quest, Quest/Bulb and Quest/Item children; if one is missing, Find returns
	/// null and the .gameObject access throws. Initialize uses these cached parts, so it must run
	/// after this.
	/// </summary>
	public override void OnAwake() { 
		base.OnAwake();
		
		_quest = transform.Find("Quest").gameObject;
		_questBulb = _quest.transform.Find("Bulb").gameObject;
		_questItem = _quest.transform.Find("Item").gameObject;
		_questItemSprite = _questItem.GetComponent<tk2dSprite>();
		_questAction = _quest.GetComponent<ButtonImageObject>();
		_questColor = _quest.GetComponent<tk2dSprite>();
		
	}
	
	/// <summary>
	/// isCalled makes the customer drop from the sky and isScripted plays a cutscene; when neither
	/// is set, the customer walks in from a random side. Both checks sit under !isCalled, so
	/// isCalled wins over isScripted.
	/// </summary>
	public void Initialize(string id, GenericCallback<CharacterObject> near, GenericCallback<CharacterObject> destroy, bool isSpecial, bool isCalled=false, bool isScripted = false) {
		_id = id;
		_onNearShopCallback = near;
		_onDestroyCallback = destroy;
		
		// Until Unlock_Pollster_Minions is unlocked, these ids become warrior01 for non-special
		// customers. The swap happens before the data lookup, so class, name, face and visuals all
		// come from warrior01.
		if(!isSpecial && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Pollster_Minions)) {
			if(_id == "king00" || _id == "queen00" || _id == "pollster00" || _id == "crier00" || _id == "actress00" || _id == "actor00") {
				_id = "warrior01";
			}
		}
		
		CharacterData data = DataGlobals.Instance.GetCharacterDataById(_id);
		
		string animatorId = data.animator;
		string spriteId = data.sprite;
		
		_heroClass = data.hero_class;
		_heroGender = data.gender;
		_heroDisplayName = data.name;
		_heroFaceSpriteName = data.face_sprite;
		
		AnimatorData aData = DataGlobals.Instance.GetAnimatorDataById(data.animator);
		
		_isSpecial = isSpecial;
		
		// A generic customer gets a random skin animator, a sprite name derived from that skin,
		// and random clothing and hair. A special customer plays its fixed animator, hides the
		// clothing and hair layers and shows _special instead.
		if(!_isSpecial) {
			animatorId = aData.GetRandomSkin();
			spriteId = Constants.GetAnimatorSprite(animatorId);
			_clothing.SetSprite(_clothing.GetSpriteIdByName(aData.GetRandomClothing()));
			_hair.SetSprite(_clothing.GetSpriteIdByName(aData.GetRandomHair()));
			SetSkin(spriteId);
			_special.SetActive(false);
		} else {
			animatorId = data.animator;
			_animator.Play(animatorId);
			_clothing.gameObject.SetActive(false);
			_hair.gameObject.SetActive(false);
			_special.SetActive(true);
		}
		
		// The clip comes from whichever animatorId the branch above settled on and later drives
		// walking.
		tk2dSpriteAnimationClip walkingClip = _animator.GetClipByName(animatorId);
		
		_sprite.SetSprite(_sprite.GetSpriteIdByName(spriteId));
		
		_randDist = Random.Range(0f, 62.5f);
		
		if(!isCalled) {
			if(isScripted) {
				// The scripted scene puts the customer at a fixed spot facing left and stopped. It
				// zooms the camera to 1.4 at y 0 and enters cutscene mode, then chooses a script
				// from today's event and the id.
				transform.localPosition = new Vector3(7, -80, 0);
				_sprite.FlipX = true;
				_hair.FlipX = true;
				_clothing.FlipX = true;
				StopMoving();
				
				tk2dCamera camera = GuiGlobals.Instance.Get2dCamera();
				camera.ZoomFactor = 1.4f;
				camera.transform.localPosition = new Vector3(camera.transform.localPosition.x, 0, camera.transform.localPosition.z);
				GuiGlobals.Instance.SetCutsceneMode(true);
				
				EventStruct evStruct = GuiGlobals.Instance.GetTodaysEvent();
				
				if(evStruct != null && evStruct.EventType == Constants.EventCategory.Ending && _heroClass == Constants.HeroClass.Merchant  && id == "merchant00") {
					_DoEndingsEventScript();
				} else if(evStruct != null && (evStruct.EventType == Constants.EventCategory.Contest || evStruct.EventType == Constants.EventCategory.Decoration) && _heroClass == Constants.HeroClass.Noble) {
					_DoDecorationEventScript();
				} else if(id == "merchant01" || id == "merchant02" || id == "blacksmith01") {
					// Maps three villager ids to an effect. The Normal guard keeps any other value
					// from starting the villager script.
					Constants.DungeonEffect effect = Constants.DungeonEffect.Normal;
					switch(id) {
					case "merchant01":
						effect = Constants.DungeonEffect.Boutique;
						break;
					case "merchant02":
						effect = Constants.DungeonEffect.Stable;
						break;
					case "blacksmith01":
						effect = Constants.DungeonEffect.Restaurant;
						break;
					}
					
					if(effect != Constants.DungeonEffect.Normal) {
						_DoVillagerEventScript(effect);
					}
				} else {
					// Only these eight combat classes get the management script; other classes
					// here get just the cutscene setup.
					switch(_heroClass) {
						case Constants.HeroClass.Warrior:
						case Constants.HeroClass.Archer:
						case Constants.HeroClass.Mage:
						case Constants.HeroClass.Cleric:
						case Constants.HeroClass.Fighter:
						case Constants.HeroClass.Ninja:
						case Constants.HeroClass.Bard:
						case Constants.HeroClass.Pirate:
						_DoHeroClassManageScript();
						break;
					}
				}
				
			} else {
				_DetermineStartPosition(walkingClip);
			}
		} else {
			// Random.Range with ints excludes the upper bound, so a called customer gains 50 to 74
			// points.
			_tempPokeBonus += Random.Range(50, 75);
			_FallFromSky();
		}
		
		// Installed on every path, so quest bubble presses always reach _OnQuestActivated.
		SetQuestCallback(_OnQuestActivated);
	}
	
	/// <summary>
	/// Replaces the quest button's press handler, which receives an item key and a sprite or item
	/// id.
	/// </summary>
	public void SetQuestCallback(GenericCallbackDouble<string> questCb) {
		_questAction.SetPressCallback(questCb);
	}
	
	public void SetQuestVariables(string input1, string input2) {
		_questAction.SetItemAndSprite(input1, input2, false);	
	}
	
	/// <summary>
	/// Transform.Translate defaults to the object's local space, so this moves relative to the
	/// current rotation.
	/// </summary>
	public void TranslateBy(float valueX, float valueY) {
		transform.Translate(new Vector3(valueX, valueY, 0));
	}
	#region Scripted Events
	
	protected void _DoHeroClassManageScript() {
		// Registers this character as a manager before the two lines of dialogue play out.
		PlayerGlobals.Instance.AddManager(_id);
		ShowText(string.Format("I've shopped here for a while now"), 3.5f);
		StartCoroutine(_ShowManagementFollowUp());
	}
	
	protected IEnumerator _ShowManagementFollowUp() {
		// The first line shows for 3.5 s, so the 4 s wait leaves a short gap before the follow-up.
		yield return new WaitForSeconds(4f);
		ShowText(string.Format("If you need a favor I'll be glad to help"), 3.5f);	
		yield return new WaitForSeconds(4.5f);
		HideText();
	}
	
	protected void _DoVillagerEventScript(Constants.DungeonEffect effect) {
		// Centres the camera on the customer in x and y while keeping the camera's own z.
		GuiGlobals.Instance.Get2dCamera().transform.position = new Vector3(transform.position.x, transform.position.y, GuiGlobals.Instance.Get2dCamera().transform.position.z);
		// Only Restaurant and Boutique show text and unlock something; Stable matches no case, so
		// it only moves the camera and runs the follow-up.
		switch(effect) {
		case Constants.DungeonEffect.Restaurant:
			ShowText(string.Format("Hi, I'll be setting up a restaurant here"), 3.5f);
			PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_restaurant);
			break;
		case Constants.DungeonEffect.Boutique:
			ShowText(string.Format("Hi, I'll be setting up a boutique here"), 3.5f);
			PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_boutique);
			break;
		}
		
		StartCoroutine(_ShowVillagerFollowUp());
	}

	protected IEnumerator _ShowVillagerFollowUp() {
		yield return new WaitForSeconds(3.5f);
		ShowText(string.Format("Hope you check out my business, neighbor!"), 3f);
		yield return new WaitForSeconds(3.5f);
		HideText();
		// Clears the menu mode and closes the shop scene, which ends the villager cutscene.
		GuiGlobals.Instance.SetMode(Constants.MenuButton.None);
		GuiGlobals.Instance.KillShopScene();
	}
	
	protected void _DoEndingsEventScript() {
		ShowText(string.Format("Wow, your shop's been going strong!"), 3.5f);
		StartCoroutine(_ShowEndingsFollowUp());
	}
	
	protected IEnumerator _ShowEndingsFollowUp() {
		yield return new WaitForSeconds(4f);
		HideText();
		ShowText(string.Format("Let's see how you did!"), 3.5f);
		yield return new WaitForSeconds(3.5f);
		HideText();
		// Hands off to the ending text once both lines have been shown and hidden.
		GuiGlobals.Instance.ShowEndingText();
	}
	
	protected void _DoDecorationEventScript() {
		EventStruct ev = GuiGlobals.Instance.GetTodaysEvent();
		StartCoroutine(_ShowDecorationFollowUp(ev));
	}
	
	protected IEnumerator _ShowDecorationFollowUp(EventStruct ev) {
		// Only Decoration events show the theme, the point target and the contest score. A Contest
		// event skips straight to the final wait and hide.
		switch(ev.EventType) {
		case Constants.EventCategory.Decoration:
			DecorationEventStruct specificEvent = ev as DecorationEventStruct;
			ShowText(string.Format("Today's decoration theme is {0}", Constants.GetDecorationStyleString(specificEvent.Style).ToUpper()), 3f);
			yield return new WaitForSeconds(3.5f);
			ShowText(string.Format("You need to get {0} points to win a prize", specificEvent.GetPointsNeeded()), 3f);
			yield return new WaitForSeconds(3.5f);
			GuiGlobals.Instance.ShowContestText(PlayerGlobals.Instance.GetDecorationScore(specificEvent.Style));
			break;
		}
		yield return new WaitForSeconds(4f);
		HideText();
	}
	
	#endregion
	
	/// <summary>
	/// id is the key given to SetItemAndSprite ("quest" or "ingredient"), and sprite is the item
	/// id. The bubble is hidden after every case.
	/// </summary>
	protected void _OnQuestActivated(string id, string sprite) {
		switch(id) {
		// Sends an hero on a quest
		case "quest":
			_currentMission = DataGlobals.Instance.GetRandomMissionByChar(_id);
			CharacterData data = DataGlobals.Instance.GetCharacterDataById(_id);
			// With no mission, nothing is shown, but the popularity point is still added.
			if(_currentMission != null) {
				GuiGlobals.Instance.ShowMissionMessage(_currentMission, data.face_sprite, null, _OnAcceptMission, _OnDenyMission);
			}
			PlayerGlobals.Instance.AddPopularityPoints(1);
			break;
		// Gives the hero a gift
		case "ingredient":
		case "equipment":
		case "item":
			// The int upper bound is exclusive, so amount is always gift bonus + 1 and then
			// clamped to 1..10. A bonus of 3 gives 4, and a bonus of 12 gives 13, clamped to 10.
			int amount = Random.Range(PlayerGlobals.Instance.GetGiftBonus()+1, PlayerGlobals.Instance.GetGiftBonus()+2);
			amount = Mathf.Clamp(amount, 1, 10);
			EquipmentData equipment = DataGlobals.Instance.GetEquipmentById(sprite);
			// The reveal is shown before the storage add, so it appears even when AddItemToStorage
			// returns false.
			GuiGlobals.Instance.RevealAuto(string.Format("Received [66ffff]{0}[-] x[fcb415]{1}[-]", equipment.name, amount), "trunk_01", string.Format("{0} gave you an item!", _heroDisplayName), 2f);
			if(PlayerGlobals.Instance.AddItemToStorage(sprite, amount)) {
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.COLLECT, 1);
				GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.CelebrateEffectSmall, _special.transform);
				StartCoroutine(_ContinueMovingAfterDelay("Hope you like it!", 1.5f, 3f));
			} else {
				StartCoroutine(_ContinueMovingAfterDelay("I guess you have too many", 1f, 3f));
			}
			PlayerGlobals.Instance.AddPopularityPoints(2);
			break;
		}
		_quest.SetActive(false);
	}
	#region Quest Callbacks
	protected void _OnAcceptMission() {
		// The chosen item comes back through _OnMissionItemSelected.
		GuiGlobals.Instance.ShowMissionItemMenu(_OnMissionItemSelected);
	}
	
	/// <summary>
	/// Every RequestTable entry must hold, checked with lower-cased keys, and the loop stops at the
	/// first failure. Keys that match no equipment id and no case below pass. For example,
	/// {"Sword":1, "attack":5} needs secondary category "sword" and an attack augment of at least
	/// 5, so attack 4 fails.
	/// </summary>
	protected void _OnMissionItemSelected(string itemId) {
		EquipmentData eData = DataGlobals.Instance.GetEquipmentById(itemId);
		MissionData mData = DataGlobals.Instance.GetMissionById(_currentMission);
		
		bool valid = true;
		
		foreach(KeyValuePair<string,int> _ in mData.RequestTable) {
			string key = _.Key.ToLower();
			
			// A key that is itself an equipment id demands exactly that item.
			if(DataGlobals.Instance.GetEquipmentById(key) != null) {
				if(itemId != key) {
					valid = false;
				}
			} else {
				switch(key) {
					case "weapon":
					case "armor":
					if(eData.category.ToLower() != key) {
						valid = false;
					}
					break;
					
					case "armor_bard":
					case "armor_fighter":
					case "armor_ninja":
					case "armor_noble":
					case "armor_pirate":
					case "artifact":
					case "book":
					case "bow":
					case "buff":
					case "consumable":
					case "craft":
					case "dagger":
					case "headgear_archer":
					case "headgear_cleric":
					case "headgear_mage":
					case "headgear_warrior":
					case "ingredient":
					case "instrument":
					case "jewelry":
					case "seed":
					case "shoes":
					case "shoes_archer":
					case "shoes_mage":
					case "shoes_warrior":
					case "staff":
					case "sword":
					case "tool":
					case "torso_archer":
					case "torso_mage":
					case "torso_warrior":
					case "weapon_fighter":
					case "weapon_ninja":
					case "weapon_noble":
					case "weapon_pirate":
					if(eData.secondary_category.ToLower() != key) {
						valid = false;
					}
					break;
					
					case "attack":
					// A missing augment fails, as does one below the entry's value.
					if(!eData.GetAugments().ContainsKey("attack") || eData.GetAugments()["attack"] < _.Value) {
						valid = false;
					}
					break;
					
					case "defense":
					if(!eData.GetAugments().ContainsKey("defense") || eData.GetAugments()["defense"] < _.Value) {
						valid = false;
					}
					break;
				}
			}
			if(!valid) {
				break;
			}
		}
		
		if(!valid) {
			GuiGlobals.Instance.CloseAllWindows();
			GuiGlobals.Instance.ShowSimpleMessage("The item did not meet the requirements");		
		
			ContinueMoving("It wasn't what I wanted..");
		} else {
			GuiGlobals.Instance.CloseAllWindows();
			PlayerGlobals.Instance.RemoveItemFromStorage(itemId, 1);
			// A zero-day mission pays out at once and calls no ContinueMoving here; a longer one
			// sends the hero off and the customer walks on.
			if(mData.DaysLength <= 0) {
				PlayerGlobals.Instance.GiveMissionRewards(_currentMission);
			} else {
				PlayerGlobals.Instance.SendHeroOnMission(_id, _currentMission);
				ContinueMoving("I'm off to do the quest now");
			}
		}
		
		// Runs on both outcomes, so the shop is always unpaused after a selection.
		GuiGlobals.Instance.SetMode(Constants.MenuButton.None);
		GuiGlobals.Instance.UnpauseShop();
	}

	protected void _OnDenyMission() {
		GuiGlobals.Instance.HideMissionMessage();
		GuiGlobals.Instance.UnpauseShop();
		GuiGlobals.Instance.SetMode(Constants.MenuButton.None);
		ContinueMoving("Maybe next time!");
	}
	#endregion
	
	/// <summary>
	/// A coin flip picks the side. Left-facing customers are offset by 400 and flipped. Speed is
	/// the move-rate percent times 6–8 for special customers or 3–5.5 for regular ones.
	/// Right-facing customers keep _startPosition unchanged.
	/// </summary>
	private void _DetermineStartPosition(tk2dSpriteAnimationClip clip) {
		if(Random.Range(0, 2) < 1) {
			_facing = Constants.FacingDirection.Left;
			if(_isSpecial) {
				_startPosition = 400f;
				_vecMoveLeft *= PlayerGlobals.Instance.GetPercentMoveRate() * Random.Range(6f, 8f);
			} else {
				_startPosition = 400f;
				_vecMoveLeft *= PlayerGlobals.Instance.GetPercentMoveRate() * Random.Range(3f, 5.5f);
			}
			_sprite.FlipX = true;
			_hair.FlipX = true;
			_clothing.FlipX = true;
		} else {
			if(!_isSpecial) {
				_vecMoveRight *= PlayerGlobals.Instance.GetPercentMoveRate() * Random.Range(3f, 5.5f);
			} else {
				_vecMoveRight *= PlayerGlobals.Instance.GetPercentMoveRate() * Random.Range(6f, 8f);	
			}
		}
		
		// y is four times yVal (-160 to -80), and z is yVal - 0.03, so depth follows the vertical
		// spot. With yVal -30, the offset is (x, -120, -30.03).
		float yVal = Random.Range(-40f, -20f);
		transform.Translate(_startPosition, yVal*4, yVal-0.03f);
		gameObject.layer = LayerMask.NameToLayer("Characters");
		StartMoving(clip);
	}
	
	/// <summary>
	/// x is picked in -50..50, and values of 0 or more face left. The speed factor is 1–5 without
	/// the move-rate percent. The customer starts 250 up and tweens down over one second, then goes
	/// straight to _DecideIfWillEnterShopCalled, bypassing the walking trigger zone.
	/// </summary>
	protected void _FallFromSky() {
		StopMoving();
		
		_startPosition = Random.Range(-50f, 50f);
		if(_startPosition >= 0) {
			_facing = Constants.FacingDirection.Left;
			_vecMoveLeft *= Random.Range(1f, 5f);
			_sprite.FlipX = true;
			_hair.FlipX = true;
			_clothing.FlipX = true;
		} else {
			_vecMoveRight *= Random.Range(1f, 5f);	
		}
		
		float yVal = Random.Range(-40f, -20f);
		transform.Translate(_startPosition, 250, yVal-0.03f);
		gameObject.layer = LayerMask.NameToLayer("Characters");
		TweenPosition tween = TweenPosition.Begin(gameObject, 1f, new Vector3(_startPosition, yVal*4, yVal-0.03f));
		EventDelegate.Add(tween.onFinished, _DecideIfWillEnterShopCalled);
	}
	
	
	/// <summary>
	/// Movement runs before the purchase timeout each frame.
	/// </summary>
	protected override void _OnUpdate() {
		_UpdateMovement();
		_UpdatePurchasing();
	}

	private void FixedUpdate() {
	}

	/// <summary>
	/// Flips between two tints on each call, using an exact colour match to tell which one is
	/// current.
	/// </summary>
	protected void _UpdateQuestButton() {
		if(_questColor.color == HelperGlobals.Instance.HexToColor("D9FFFF")) {
			_questColor.color = HelperGlobals.Instance.HexToColor("86ACBF");
		} else {
			_questColor.color = HelperGlobals.Instance.HexToColor("D9FFFF");
		}
	}
	
	/// <summary>
	/// Counts only while an item is on display. Once _threshold seconds pass, it resets the
	/// countdown, hides the item and resumes walking.
	/// </summary>
	protected void _UpdatePurchasing() {

		if(!_countdownStarted) return;

		_thresholdCounter += Time.deltaTime;
		if(_thresholdCounter >= _threshold) {
			_countdownStarted = false;
			_thresholdCounter = 0f;
			HideItem();
			_ContinueMoving();
		}
	}

	/// <summary>
	/// Nothing moves while the customer is in the shop or stopped. Reaching x 400 (or -400 when
	/// facing left) calls _OnDestroy. The decision fires once in the trigger zone, and the bubble
	/// hides after the customer passes the far side of the shop.
	/// </summary>
	protected void _UpdateMovement() {
		if(_isInShop) {
			return;
		}
		
		if(!_isMoving) {
			return;
		}
		
		if(_facing == Constants.FacingDirection.Right) {
			if(transform.position.x < 400f) {
				transform.Translate(_vecMoveRight * Time.deltaTime);
				if(!_hasDecided) {
					if(transform.position.x > -50f - _randDist) {
						_isInShop = _DecideIfWillEnterShop();
					}
				}
				
				if(transform.position.x > 50f) {
					_quest.SetActive(false);
				}
			} else {
				_OnDestroy();
			}
		} else if(_facing == Constants.FacingDirection.Left) {
			if(transform.position.x > -400f) {
				transform.Translate(_vecMoveLeft * Time.deltaTime);
				if(!_hasDecided) {
					if(transform.position.x < 50f + _randDist) {
						_isInShop = _DecideIfWillEnterShop();
					}
				}
				
				if(transform.position.x < -50f) {
					_quest.SetActive(false);
				}
			} else {
				_OnDestroy();
			}	
		}
	}
	
	/// <summary>
	/// A dropped-in customer always decides to look, skipping the unlock, quest and gift checks and
	/// the first buy roll. Its bargain-bin check only needs a Noble with the bin on.
	/// </summary>
	protected void _DecideIfWillEnterShopCalled() {
		StopMoving();
		_hasDecided = true;
		
		if(_heroClass == Constants.HeroClass.Noble && PlayerGlobals.Instance.IsBulkBinOn()) {
			if(GetHeroGender() == Constants.Gender.Female) {
				ShowText("Good heavens is that a bargain bin?! Ew!", 3f);
			} else {
				ShowText("A bargain bin? How tacky..", 3f);	
			}
			ForceShowEmotion(Constants.Emotions.Disgust);
		} else {
			ShowText(DataGlobals.Instance.GetRandomDecidingString(), 3f);
		}
		StartCoroutine(_DelayEnterShop());
	}
	
	protected void _OnTryToBuyItemWanted(string idName, ShelfItemObject id) {
		HideItem();
		// The purchase queue receives this customer along with the shelf item.
		GuiGlobals.Instance.QueuePurchase(idName, id, this);
	}
	
	/// <summary>
	/// Waits the snap-decision time, then checks in order: a Noble put off by the bin, empty stock,
	/// a purchase roll, and otherwise leaving. Walking resumes only when the game is not paused.
	/// With a purchase rate of 40 and a bonus of 30, rolls 0–69 of 0–99 pass, a 70% chance.
	/// </summary>
	private IEnumerator _DelayEnterShop() {		
		yield return new WaitForSeconds(PlayerGlobals.Instance.GetSnapDecisionTime(2.5f));
		yield return _sync();
		
		if(!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Blacksmith_Affinity_3)) {
			// Added to the field before each roll and never removed here, so it also counts in
			// later rolls.
			_tempPokeBonus += 30;
		}
		
		if(_heroClass == Constants.HeroClass.Noble && PlayerGlobals.Instance.IsBulkBinOn()) {
			_isInShop = false;
			ForceShowEmotion(Constants.Emotions.Shady);
			if(!GuiGlobals.Instance.IsPaused()) {
				StartMoving();
			}
		} else if(PlayerGlobals.Instance.GetDisplayItemQuantity() <= 0) {
			yield return _sync();
			_isInShop = false;
			ForceShowEmotion(Constants.Emotions.Sad);
			ShowText(DataGlobals.Instance.GetRandomNoStockString(), 3f);
			GuiGlobals.Instance.ShowEndEarlyTutorial();
			if(!GuiGlobals.Instance.IsPaused()) {
				StartMoving();
			}
		} else if(UnityEngine.Random.Range(0, 100) < (PlayerGlobals.Instance.GetPercentPurchaseRate() + _tempPokeBonus)) {
			_isInShop = true;
			
			yield return new WaitForSeconds(1f);
			yield return _sync();
			
			_itemWanted = PlayerGlobals.Instance.GetPreferredDisplayItem(_id);
			

			
			// With no preferred item, the customer leaves after a delay; if the game is paused,
			// only _isInShop is cleared.
			if(_itemWanted == null || _itemWanted.GetItemId() == null) {
				if(!GuiGlobals.Instance.IsPaused()) {
					StartCoroutine(_ContinueMovingAfterDelay(DataGlobals.Instance.GetRandomDecideNoString(), 2f, 3f));
				} else {
					_isInShop = false;
				}
			} else {
				string spriteName = DataGlobals.Instance.GetEquipmentById(_itemWanted.GetItemId()).sprite;
				_itemCollider.SetItemAndSprite(_itemWanted.GetItemId(), spriteName);
				
				// Starts the countdown that _UpdatePurchasing watches while the wait below runs.
				_countdownStarted = true;
				ShowItem(_itemWanted.GetItemId());
				
				yield return new WaitForSeconds(PlayerGlobals.Instance.GetSnapDecisionTime(2f));
				yield return _sync();
				_OnTryToBuyItemWanted(_itemWanted.GetItemIdClone(), _itemWanted);
			}
			
		} else {
			yield return _sync();
			_isInShop = false;
			ForceShowEmotion(Constants.Emotions.Shady);
			ShowText(DataGlobals.Instance.GetRandomDecideNoString(), 3f);
			if(!GuiGlobals.Instance.IsPaused()) {
				StartMoving();
			}	
		}
	}

	/// <summary>
	/// _hasDecided is set first, so this runs once per pass. For a special customer, the first
	/// branch that matches returns false and the customer walks on without entering. Otherwise, the
	/// final buy roll decides whether the customer enters.
	/// </summary>
	private bool _DecideIfWillEnterShop() {
		_hasDecided = true;
		if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Noble_F)) {
			// After Unlock_Noble_F, Nobles and Critics react with disgust to a non-empty bargain
			// bin. They refuse outright only if they are special and Try_Decoration_Contest is
			// unlocked.
			if(_heroClass == Constants.HeroClass.Noble || _heroClass == Constants.HeroClass.Critic) {
				if(PlayerGlobals.Instance.IsBulkBinOn() && !PlayerGlobals.Instance.IsBulkBinEmpty()) {
					if(GetHeroGender() == Constants.Gender.Female) {
						ShowText("Good heavens is that a bargain bin?! Ew!", 3f);
					} else {
						ShowText("A bargain bin? How tacky..", 3f);	
					}
					ForceShowEmotion(Constants.Emotions.Disgust);
					if(PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Try_Decoration_Contest) && _isSpecial) {
						return false;
					}
				}
			}
		}
		
		// The near-shop callback is skipped while a quest is happening or the bubble is already
		// up.
		if(_onNearShopCallback != null && !_IsQuestHappening() && !_quest.activeSelf) {
			_onNearShopCallback(this);
		}
		
		if(_isSpecial) {
			if(PlayerGlobals.Instance.CheckCharacterUnlocks(_heroClass)) {
				if(_heroClass == Constants.HeroClass.Blacksmith) {
					if(PlayerGlobals.Instance.Unlock(Constants.UnlockId.Training_Grounds)) {
						GuiGlobals.Instance.RefreshBottomPanel();
					}
				} else if(_heroClass == Constants.HeroClass.Critic) {
					GuiGlobals.Instance.UpdateSpecialButtons(Constants.UnlockId.Unlock_Bank);
				} else if(_heroClass == Constants.HeroClass.Pollster) {
					HelperGlobals.Instance.SendMessage("Pollster Unlocked", Constants.DebugType.Message);
				} else if(_heroClass == Constants.HeroClass.Noble) {
					GuiGlobals.Instance.RefreshBottomPanel();
					if(PlayerGlobals.Instance.Unlock(Constants.UnlockId.Contest_Event)) {
						HelperGlobals.Instance.SendMessage("Adding Contest Events", Constants.DebugType.Message);
					}
					if(PlayerGlobals.Instance.Unlock(Constants.UnlockId.Decoration_Event)) {
						HelperGlobals.Instance.SendMessage("Adding Decoration Events", Constants.DebugType.Message);
					}
				} else if(_heroClass == Constants.HeroClass.King) {
					HelperGlobals.Instance.SendMessage("King Unlocked", Constants.DebugType.Message);
				} else if(_heroClass == Constants.HeroClass.Queen) {
					HelperGlobals.Instance.SendMessage("Queen Unlocked", Constants.DebugType.Message);
				}
				return false;
			} else if(PlayerGlobals.Instance.CheckActionUnlocks(_heroClass)) {
				GuiGlobals.Instance.RefreshBottomPanel();
				return false;
			} else if(PlayerGlobals.Instance.IsHeroOnQuest(_id) && PlayerGlobals.Instance.TryCompleteHeroQuest(_id)) {
				ShowText("Pleasure doing business!", 5f);
				return false;
			} else if(_heroClass == Constants.HeroClass.Pollster && DataGlobals.Instance.GetPollsLeft() > 0) {
				string pId = DataGlobals.Instance.GetPollQuestionId();
				PollData pData = DataGlobals.Instance.GetPollDataById(pId);
				if(pData != null) {
					GuiGlobals.Instance.ShowSimpleToggleMessage(pId, pData.Text, pData.Option1_Text, pData.Option1_Result, pData.Option2_Text, pData.Option2_Result, pData.Title, pData.Sprite, _OnFinishedPoll, true);
					return false;
				}
			} else if(PlayerGlobals.Instance.CheckForAffinityEvents(_heroClass, _heroGender)) {
				return false;
			} else if(DataGlobals.Instance.HasAvailableQuest(_id) && PlayerGlobals.Instance.GetAffinity(_heroClass) >= 20 && UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentQuestRate()) {
				_questAction.SetItemAndSprite("quest", "bulb00");
				_questBulb.SetActive(true);
				_questItem.SetActive(false);
				_quest.SetActive(true);
				return false;
			} else if(PlayerGlobals.Instance.GetAffinity(_heroClass) >= 10 && UnityEngine.Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentGiftRate()) {
				CharacterData data = DataGlobals.Instance.GetCharacterDataById(_id);
				string id = PlayerGlobals.Instance.GetGiftableItem(_heroClass);
				if(id != null) {
					EquipmentData eData = DataGlobals.Instance.GetEquipmentById(id);
					_questAction.SetItemAndSprite("ingredient", id);
					_questBulb.SetActive(false);
					_questItemSprite.SetSprite(eData.sprite);
					_questItem.SetActive(true);
					_quest.SetActive(true);
					return false;
				}
			}
		}
		// This roll uses the buy rate, not the purchase rate that _DelayEnterShop uses. Returning
		// true sets _isInShop in the caller.
		if(UnityEngine.Random.Range(0, 100) < (PlayerGlobals.Instance.GetPercentBuyRate() + _tempPokeBonus)) {
			StopMoving();
			ShowText(DataGlobals.Instance.GetRandomDecidingString(), 3f);
			StartCoroutine(_DelayEnterShop());
			return true;
		}
		return false;
	}
	
	protected void _OnFinishedPoll(string id, int nAns) {
		ShowText(DataGlobals.Instance.GetRandomPollsterThoughtString(), 3f);
		
		// A nonzero answer completes the tutorial keyed by the poll id; zero only shows the
		// thought.
		if(nAns != 0) {
			PlayerGlobals.Instance.CompleteTutorial(id);
		}
	}
	
	/// <summary>
	/// Acts only on release and only in action-allowed mode. Special customers ignore pokes,
	/// decided ones just reply, and each customer reacts to one poke. A bonus of 60 plus 30 gives
	/// 90, which is clamped to 80.
	/// </summary>
	public void OnPress(bool isPressed) {
		if(!GuiGlobals.Instance.IsActionAllowedMode()) {
			return;
		}
		
		if(isPressed) {
			
		} else 
		{
			if(_isSpecial) {
				return;
			} else if(_hasDecided) {
				ShowText(DataGlobals.Instance.GetRandomPokeString(false), 2f);
				return;
			} else if(_pokeCoroutine != null) {
				return;
			}
			GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.ALERT, 0);
			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.Alert, gameObject.transform);
			PlayerGlobals.Instance.PokeCustomer();
			_pokeCoroutine = StartCoroutine(_ContinueMovingAfterDelay(DataGlobals.Instance.GetRandomPokeString(true), 2f, 2f));
			_tempPokeBonus += Random.Range(25, 45);
			_tempPokeBonus = Mathf.Clamp(_tempPokeBonus, 0, 80);
		}
	}
}
