/*
 * Sets up a fixed set of follower slots from the player's active companions, then answers ability
 * checks that other game code calls during battle. Start copies each companion's ID, level and
 * sprite into the slot at the same index and hides the unused slots. Every other method loops over
 * the first m_FollowerCount slots and picks followers by class or by companion ID. Depending on
 * random rolls and the follower's power values, these methods return a flag, a total or a
 * multiplier, and they also show a text line, particles or a sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowerManager : MonoBehaviour {

	/// <summary>
	/// Slots filled by index from the active companion list. At least m_FollowerCount entries must
	/// exist, because every loop indexes this list up to that count.
	/// </summary>
	public List<FollowerScript> m_Followers;
	public int m_FollowerCount;
	/// <summary>
	/// Assigned in Start, so other code can reach it only after this component has started.
	/// </summary>
	public static FollowerManager Instance;
	/// <summary>
	/// Running counters that give front-line and back-line followers separate order numbers, each
	/// starting at 1.
	/// </summary>
	public int followervalue = 1;
	public int backlinevalue = 1;

	void Start () {

		List<string> activeChars = PlayerGlobals.Instance.GetActiveCompanions ();
		m_FollowerCount = activeChars.Count;
		Instance = this;
		bool showEscape = false;
		bool showTame = false;
		// Slot i gets companion i. Example: with companions warrior00, mage00, fighter00, the
		// warrior gets front value 1, the mage gets back value 1, and the fighter gets front value
		// 2.
		for (int i = 0; i < m_Followers.Count; i++) {
			if (i < m_FollowerCount) {
				
				// If the Character child has no CustomerCharacterObject, the slot stays active but
				// receives no companion data.
				CharacterObject temp = m_Followers [i].transform.Find ("Character").GetComponent<CustomerCharacterObject> ();
				if (temp != null) {
					string charID = activeChars [i];
					CharacterData data = DataGlobals.Instance.GetCharacterDataById (charID);
					// Only these IDs are sent to the back line. Every other ID counts as front
					// line.
					if (charID == "mage00" || charID == "mage01" || charID == "archer00" || charID == "archer01" || charID == "cleric00" || charID == "cleric01" || charID == "bard00" || charID == "bard01" || charID == "merchant00") {
						m_Followers [i].m_FrontLine = false;
						m_Followers [i].m_FollowerValue = backlinevalue;
						backlinevalue++;
					}
					else {
						m_Followers [i].m_FollowerValue = followervalue;
						followervalue++;
					}
					m_Followers [i].m_CharType = charID;
					m_Followers [i].SetPower (PlayerGlobals.Instance.GetCompanionLevel (charID));
					temp.GetComponent<tk2dSprite> ().SetSprite (data.sprite);
					temp.GetComponent<tk2dSpriteAnimator> ().Play (data.animator);
					if (charID == "ninja00" || charID == "ninja01") {
						showEscape = true;
					}
					// HERO CLASS
					m_Followers [i].m_class = Constants.HeroClass.Actor;
				}

			} else {
				if (m_Followers [i] != null) {
					m_Followers [i].gameObject.SetActive (false);
				}
			}
		}

		GuiGlobals.Instance.ShowEscapeButton (showEscape);
		GuiGlobals.Instance.ShowTameButton (showTame);
	
	}

	public bool CanRevive() {
		for (int i = 0; i < m_FollowerCount; i++) {
			// Each matching epic follower rolls on its own, and the first success ends the search.
			// Random.Range with int arguments gives 0 to 99, so roll < 30 succeeds 30 times in
			// 100.
			if (m_Followers [i].m_class == Constants.HeroClass.Cleric || m_Followers [i].m_CharType == "cleric00" || m_Followers [i].m_CharType == "cleric01") {
				if (m_Followers [i].m_HasEpic) {
					float roll = Random.Range (0, 100);
					if (roll < 30) {
						m_Followers [i].SetText ("Not on my watch!", 3f);

						ParticleSystem particle = BattleObjectManager.Instance.m_Particles ["Ress"];
						if (particle != null) {
							ParticleSystem attack = (ParticleSystem)Instantiate (particle, HeroScript.Instance.transform.position, Quaternion.identity);
							Destroy (attack, 2f);
							attack.transform.parent = HeroScript.Instance.transform;
						}
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool CanBlock() {
		for (int i = 0; i < m_FollowerCount; i++) {
			// Here m_Power works as a percent chance. A power of 40 blocks when the roll is 0 to
			// 39.
			if (m_Followers [i].m_class == Constants.HeroClass.Warrior || m_Followers [i].m_CharType == "warrior00" || m_Followers [i].m_CharType == "warrior01") {
				float roll = Random.Range (0, 100);
				if (roll < m_Followers [i].m_Power) {
					m_Followers [i].SetText ("Got your back " + PlayerGlobals.Instance.GetPlayerName () + "!", 1.5f);

					ParticleSystem particle = BattleObjectManager.Instance.m_Particles ["Parry"];
					if (particle != null) {
						ParticleSystem attack = (ParticleSystem)Instantiate (particle, HeroScript.Instance.transform.position, Quaternion.identity);
						Destroy (attack.gameObject, 2f);
						attack.transform.parent = HeroScript.Instance.transform;
						GuiGlobals.Instance.PlaySoundEffect (Constants.SoundEffect.FHIT_3, 0);
					}
					if (m_Followers [i].m_HasEpic) {
						ParticleSystem epicP = BattleObjectManager.Instance.m_Particles ["ShieldBuff"];
						if (epicP != null) {
							ParticleSystem attack = (ParticleSystem)Instantiate (epicP, HeroScript.Instance.transform.position, Quaternion.identity);
							GuiGlobals.Instance.PlaySoundEffect (Constants.SoundEffect.FHIT_2, 0);
							Destroy (attack.gameObject, 2f);
							attack.transform.parent = HeroScript.Instance.transform;
						}

						// An epic warrior also gives the hero a defense buff of 5 for 15 seconds,
						// on top of the block.
						float time = 15;
						float amt = 5;
						HeroScript.Instance.AddTempBuff ("defense", time, amt);
					}
					return true;
				}
			}
		}
		return false;
	}

	public float CanHealAfterKill() {
		float totalHealed = 0;
		// Each epic mage adds a flat 15, so two epic mages return 30. Mages that are not epic add
		// nothing, and the result is 0 if there are none.
		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i].m_class == Constants.HeroClass.Mage || m_Followers [i].m_CharType == "mage00" || m_Followers [i].m_CharType == "mage01") {
				if (m_Followers [i].m_HasEpic) {
					totalHealed += 15f;
					m_Followers [i].SetText ("Siphoning health!", 1.5f);
					ParticleSystem particle = BattleObjectManager.Instance.m_Particles ["Heal"];
					if (particle != null) {
						ParticleSystem attack = (ParticleSystem)Instantiate (particle, HeroScript.Instance.transform.position, Quaternion.identity);
						Destroy (attack, .5f);
						attack.transform.parent = HeroScript.Instance.transform;
					}
				}
			}
		}
		return totalHealed;
	}

	public float GetHealMultiplier() {
		// Starts at 1 and adds each mage's m_Power. Two mages with power 0.5 each give 2.
		float multiplier = 1;

		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i].m_class == Constants.HeroClass.Mage || m_Followers [i].m_CharType == "mage00" || m_Followers [i].m_CharType == "mage01") {
				multiplier += m_Followers [i].m_Power;
				m_Followers [i].SetText ("Health buff UP!", .75f);
				GuiGlobals.Instance.PlaySoundEffect (Constants.SoundEffect.FRIEND_GLIDE, 0);
			}
		}

		return multiplier;
	}

	public void StealAfterKillCount() {

		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i].m_class == Constants.HeroClass.Ninja || m_Followers [i].m_CharType == "ninja00" || m_Followers [i].m_CharType == "ninja01") {
				if (m_Followers [i].m_HasEpic) {
					float roll = Random.Range (0, 100);
					// A roll of 51 to 99 gives an item, which is 49 chances in 100.
					if (roll > 50) {
						m_Followers [i].SetText ("Ohh, loot!", 1f);
						GuiGlobals.Instance.PlaySoundEffect (Constants.SoundEffect.KACHING, 0);
						InventoryScript.Instance.AddRandomItem ();
					}
				}

			}
		}
	}

	public int RobGoldAfterKillCount() {
		// Counts the epic pirates, and each one also adds gold scaled by its m_EpicPower.
		int totalRobbers = 0;

		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i].m_class == Constants.HeroClass.Pirate || m_Followers [i].m_CharType == "pirate00" || m_Followers [i].m_CharType == "pirate01") {
				if (m_Followers [i].m_HasEpic) {
					m_Followers [i].SetText ("Ohh, shiny!", 1f);
					GuiGlobals.Instance.PlaySoundEffect (Constants.SoundEffect.KACHING, 0);
					InventoryScript.Instance.AddRandomGold (m_Followers[i].m_EpicPower);
					totalRobbers++;
				}

			}
		}
		return totalRobbers;
	}

	/// <summary>
	/// Every pirate, epic or not, adds gold scaled by its m_Power.
	/// </summary>
	public void ConvertJunkToGold () {
		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i].m_class == Constants.HeroClass.Pirate || m_Followers [i].m_CharType == "pirate00" || m_Followers [i].m_CharType == "pirate01") {
				m_Followers [i].SetText ("Money!", 1f);
				GuiGlobals.Instance.PlaySoundEffect (Constants.SoundEffect.KACHING, 0);
				InventoryScript.Instance.AddRandomGold (m_Followers[i].m_Power);
			}
		}
	}

	public void TakeIngredientAfterKill() {
		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i].m_class == Constants.HeroClass.Archer || m_Followers [i].m_CharType == "archer00" || m_Followers [i].m_CharType == "archer01") {
				if (m_Followers [i].m_HasEpic) {
					m_Followers [i].SetText ("It dropped a thingy!", 1f);
					InventoryScript.Instance.AddRandomIngredient ();
					GuiGlobals.Instance.PlaySoundEffect (Constants.SoundEffect.COLLECT, 0);
				}

			}
		}
	}

	/// <summary>
	/// Returns true at the first ninja whose roll falls below its m_Power, so later ninjas do not
	/// roll.
	/// </summary>
	public bool OnHitKill() {
		bool killed = false;
		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i].m_class == Constants.HeroClass.Ninja || m_Followers [i].m_CharType == "ninja00" || m_Followers [i].m_CharType == "ninja01") {
				float roll = Random.Range (0, 100);
				if (roll < m_Followers [i].m_Power) {
					m_Followers [i].SetText ("Boop!", 1f);
					GuiGlobals.Instance.PlaySoundEffect (Constants.SoundEffect.DESTROY, 0);
					return true;
				}
			}
		}
		return killed;
	}

	public float GetBardBuff() {
		float buff = 0;
		// Below a quarter of max health, bards add m_EpicPower instead of m_Power.
		bool needsHealing = (HeroScript.Instance.m_Health / HeroScript.Instance.m_MaxHealth) < .25f;
		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i].m_class == Constants.HeroClass.Bard || m_Followers [i].m_CharType == "bard00" || m_Followers [i].m_CharType == "bard01") {
				if (needsHealing) {
					buff += m_Followers [i].m_EpicPower;
				} else {
					buff += m_Followers [i].m_Power;
				}
			}
		}
		return buff;
	}

	public float GetDamageBuffMultiplier() {
		float fighterBuff = 1;
		bool doubled = false;
		// At low health, fighters roll against m_EpicPower instead of m_Power.
		bool needsHealing = (HeroScript.Instance.m_Health / HeroScript.Instance.m_MaxHealth) < .25f;
		// Every fighter rolls, with no early exit, so the sound can play more than once, but the
		// result is doubled at most once.
		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i].m_class == Constants.HeroClass.Fighter || m_Followers [i].m_CharType == "fighter00" || m_Followers [i].m_CharType == "fighter01") {
				float power = m_Followers [i].m_Power;
				if (needsHealing) {
					power = m_Followers [i].m_EpicPower;
				}
				float roll = Random.Range (0, 100);
				if (roll < power) {
					doubled = true;
					GuiGlobals.Instance.PlaySoundEffect (Constants.SoundEffect.FRIEND_GLIDE, 0);
				}
			}
		}
			
		// The bard bonus is added before doubling. Bard buff 0.5 plus a fighter success gives (1 +
		// 0.5) × 2 = 3.
		fighterBuff += GetBardBuff ();

		if (doubled) {
			fighterBuff *= 2;
		}

		return fighterBuff;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Writes the same state string into every active slot and skips slots that are null.
	/// </summary>
	public void SetStates(string state) {
		for (int i = 0; i < m_FollowerCount; i++) {
			if (m_Followers [i] != null) {
				m_Followers [i].m_State = state;
			}
		}
	}
}
