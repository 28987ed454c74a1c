/*
 * Controls one pooled enemy. It moves by its own velocity, takes hits from the hero, followers and
 * projectiles, and handles its own death. When its life reaches 0 it is flung away with a spin,
 * kill perks fire, and it reports either a kill or, as boss, a won fight. Two seconds later it
 * returns to the pool. A living boss that falls more than 120 units behind the hero also ends the
 * fight as won. An ordinary enemy that survives a hero collision strikes back at the hero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyScript : MonoBehaviour
{
	public Vector3 m_Velocity = new Vector3(0, 0, 0);
	private float m_RotationSpeed;
	private float m_Rotation;
	public float m_Life = 5;
	
	/// <summary>
	/// Set on death. While set, all trigger contacts are ignored, so a dying enemy can't be hit
	/// again.
	/// </summary>
	public bool m_Dead = false;

	public float m_MaxHealth = 5;

	public bool m_Boss;

	public float m_Attack = 2;

    /// <summary>
    /// Makes the boss pass-by win below fire only once per spawn. Reset clears it.
    /// </summary>
    private bool softlocked;

    public GameObject m_Effects;

	void Start ()
	{
	}
	
	void Update()
	{
		// Velocity is zero until death, so live enemies stay where they were placed.
		transform.Translate(m_Velocity * Time.deltaTime, Space.World);

		// Degrees per frame with no deltaTime scaling. It is zero until death.
		transform.Rotate(new Vector3(0, 0, m_RotationSpeed));

        if (m_Boss && m_Life > 0 && !softlocked)
        {
            // The hero is more than 120 units past the boss in x. Example: boss at 500 and hero at
            // 621 triggers it.
            if (transform.position.x + 120 < HeroScript.Instance.transform.position.x)
            {
                BattleManager.Instance.FinishedFight(true);
                BattleManager.Instance.CreateChest(transform.position);
				PlayerGlobals.Instance.AddExplorationPoints(1);

                FollowerManager.Instance.SetStates("Formation_HO");
                softlocked = true;
            }
        }
	}

	/// <summary>
	/// Returns the enemy to spawn defaults. BattleManager writes sprite, stats and boss flag only
	/// after this call.
	/// </summary>
	public void Reset()
	{
		m_Velocity = new Vector3(0, 0, 0);
		transform.position = new Vector3(-1000f, -1050f, 0);
		transform.eulerAngles = new Vector3(9f, 0, 0f);
		m_Rotation = 0;
		m_RotationSpeed = 0;
		m_Dead = false;
		m_Life = 5;
		m_Boss = false;
		softlocked = false;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "PlayerTag")
		{
			if (!m_Dead)
			{
				HeroScript.Instance.SwingSword();

				ParticleSystem slash = BattleObjectManager.Instance.m_Particles["Slash_00"];

				if (slash != null)
				{
					ParticleSystem slashVFX = Instantiate(slash, transform.position, Quaternion.identity) as ParticleSystem;
					Destroy(slashVFX.gameObject, 2.0f);
				}

				// Example: total damage 12 with a buff multiplier of 1.5 deals 18. The clamp means
				// any hit does at least 1.
				int hitSpot = Mathf.RoundToInt(HeroScript.Instance.GetTotalDamage() * FollowerManager.Instance.GetDamageBuffMultiplier());

				hitSpot = Mathf.Clamp(hitSpot, 1, 9999);

				string dmg = string.Format("{0}", hitSpot);

				m_Life -= hitSpot;

				//show damage indicator
				Vector3 battleTextLocation = transform.position + new Vector3(0f, 5f, 0f);
				GuiGlobals.Instance.ShowBattleText(hitSpot.ToString(), battleTextLocation, (Color32)Color.yellow, 1.0f);

				if (m_Life <= 0)
				{
					m_Dead = true;

					FollowerManager.Instance.SetStates("Waiting");

					// The death fling: random x, y and z speeds that Update applies until
					// PutMeBack returns the enemy.
					m_Velocity = new Vector3(Random.Range(100f, 200f), Random.Range(50f, 100f), Random.Range(-300f, 300f));
					// The int overload of Random.Range excludes the upper bound, giving 35 to 74.
					m_RotationSpeed = Random.Range(35, 75);

					OnKillPerks(other);

					// Ordinary kills try to create loot and count toward the timeline. A boss kill
					// ends the fight instead and grants 2 exploration points.
					if (!m_Boss)
					{
						PuzzlePieceManager.Instance.TryCreatingNewLoot();
						BattleManager.Instance.AddKillCount(1);
					}
					else if (m_Boss)
					{
                        BattleManager.Instance.FinishedFight(true);
                        BattleManager.Instance.CreateChest(transform.position);

                        FollowerManager.Instance.SetStates("Formation_HO");
                        PlayerGlobals.Instance.AddExplorationPoints(2);
                    }

					StartCoroutine(PutMeBack(2.0f));
				}
				else
				{
					HeroScript hero = other.GetComponent<HeroScript>();

					// Example: followervalue 3 pushes the hero back by 50 + 70 = 120.
					hero.PushBack(-1 * (50 + 35 * (FollowerManager.Instance.followervalue - 1)));

					// Example: attack 20 against defense 6 with a bard buff of 0.5 gives 20 - 9 =
					// 11. On Easy this becomes 8.25, which rounds to 8.
					float dot = m_Attack - HeroScript.Instance.GetTotalDefense() * (1 + FollowerManager.Instance.GetBardBuff());

					if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy)
					{
						dot *= 0.75f;
					}

					dot = Mathf.RoundToInt(dot);

					dot = Mathf.Clamp(dot, 1, 9999);

					// A successful block sets the hit to 0 after the minimum-1 clamp, so the
					// battle text shows 0.
					if (FollowerManager.Instance.CanBlock())
					{
						dot = 0;
					}

					Vector3 heroHitLoc = hero.transform.position + new Vector3(0f, 5f, 0f);
					GuiGlobals.Instance.ShowBattleText(dot.ToString(), heroHitLoc, (Color32)Color.red, 1.0f);

					if (dot < 0) { dot = 0; }

					hero.ChangeHealth(dot);

					if (hero.m_Health <= 0)
					{
						if (FollowerManager.Instance.CanRevive())
						{
							// A negative value heals. The revive restores 100 instead of ending
							// the fight.
							hero.ChangeHealth(-100);
						}
						else
						{
							GuiGlobals.Instance.ShowEscapeButton(false);
							BattleManager.Instance.FinishedFight(false);
							FollowerManager.Instance.SetStates("Dead");
						}
					}
				}
			}
		}
		else
		if (other.tag == "FollowerTag")
		{
			if (!m_Dead)
			{
				FollowerScript pendelton = other.GetComponent<FollowerScript>();

				if (pendelton != null)
				{			
					pendelton.SwingSword();
					
					ParticleSystem slash = BattleObjectManager.Instance.m_Particles["Slash_00"];

					if (slash != null)
					{
						ParticleSystem slashVFX = Instantiate(slash, transform.position, Quaternion.identity) as ParticleSystem;

						Destroy(slashVFX.gameObject, 2.0f);
					}

					//special attack
					float powerUpMod = FollowerManager.Instance.GetDamageBuffMultiplier();
					// Damage is the follower's own value times the buff, plus the on-hit extra,
					// then clamped to 1 to 9999.
					int hitSpot = Mathf.RoundToInt(pendelton.m_Damage * powerUpMod);
					int extraDamage = Mathf.RoundToInt(OnHitPerks(other));

					// An extra slash effect marks a buff of at least double.
					if (powerUpMod >= 2.0f)
					{
						ParticleSystem doublePrick = BattleObjectManager.Instance.m_Particles["Slash_01"];

						if (doublePrick != null)
						{
							ParticleSystem doublePrickVFX = Instantiate(doublePrick, transform.position, Quaternion.identity) as ParticleSystem;
						
							Destroy(doublePrickVFX.gameObject, 2.0f);
						}
					}

					if (extraDamage > 5000)
					{
						ParticleSystem enchanted = BattleObjectManager.Instance.m_Particles["Slash_02"];

						if (enchanted != null)
						{
							ParticleSystem enchantedVFX = Instantiate(enchanted, transform.position, Quaternion.identity) as ParticleSystem;

							Destroy(enchantedVFX.gameObject, 2.0f);
						}
					}

					hitSpot = Mathf.Clamp(hitSpot + extraDamage, 1, 9999);

					string dmg = string.Format("{0}", hitSpot);

					m_Life -= hitSpot;

					//show damage indicator
					Vector3 battleTextLocation = transform.position + new Vector3(0f, 5f, 0f);
					GuiGlobals.Instance.ShowBattleText(hitSpot.ToString(), battleTextLocation, (Color32)Color.yellow, 1.0f);

					if (m_Life <= 0)
					{
						OnKillPerks(other);

						FollowerManager.Instance.SetStates("Waiting");

						m_Dead = true;
						m_Velocity = new Vector3(Random.Range(100f, 200f), Random.Range(50f, 100f), Random.Range(-300f, 300f));
						m_RotationSpeed = Random.Range(35, 75);

						if (!m_Boss)
						{
							PuzzlePieceManager.Instance.TryCreatingNewLoot();
							BattleManager.Instance.AddKillCount(1);
						}
						else if (m_Boss)
						{
                            BattleManager.Instance.FinishedFight(true);
                            BattleManager.Instance.CreateChest(transform.position);
							PlayerGlobals.Instance.AddExplorationPoints(2);

                            FollowerManager.Instance.SetStates("Formation_HO");
                        }

						StartCoroutine(PutMeBack(2.0f));
					}
					else
					{
						//pendelton gets pushed back
						pendelton.PushBack(-1 * (50 + 35 * (FollowerManager.Instance.followervalue - 1)));
					}
				}
			}
		}
		else
		if(other.tag == "Projectile")
		{
			// A projectile touching a dead enemy is not destroyed by this code.
			if (!m_Dead)
			{
				ProjectileScript myProjectile = other.GetComponent<ProjectileScript>();

				if (myProjectile != null)
				{
					float powerUpMod = myProjectile.m_Damage;
					powerUpMod *= FollowerManager.Instance.GetDamageBuffMultiplier();

					int hitSpot = Mathf.RoundToInt(powerUpMod);
					hitSpot = Mathf.Clamp(hitSpot, 1, 9999);

					string dmg = string.Format("{0}", hitSpot);

					m_Life -= hitSpot;

					//show damage indicator
					Vector3 battleTextLocation = transform.position + new Vector3(0f, 5f, 0f);
					GuiGlobals.Instance.ShowBattleText(hitSpot.ToString(), battleTextLocation, (Color32)Color.yellow, 1.0f);

					ParticleSystem slash = BattleObjectManager.Instance.m_Particles["FireExplosion"];

					if (slash != null)
					{
						ParticleSystem slashVFX = Instantiate(slash, transform.position, Quaternion.identity) as ParticleSystem;
						Destroy(slashVFX.gameObject, 2.0f);
					}


					if (m_Life <= 0)
					{
						OnKillPerks(other);

						FollowerManager.Instance.SetStates("Waiting");

						m_Dead = true;
						m_Velocity = new Vector3(Random.Range(100f, 200f), Random.Range(50f, 100f), Random.Range(-300f, 300f));
						m_RotationSpeed = Random.Range(35, 75);

						if (!m_Boss)
						{
							PuzzlePieceManager.Instance.TryCreatingNewLoot();
							BattleManager.Instance.AddKillCount(1);
						}
						else if (m_Boss)
						{
                            BattleManager.Instance.FinishedFight(true);
                            BattleManager.Instance.CreateChest(transform.position);
							PlayerGlobals.Instance.AddExplorationPoints(2);

                            FollowerManager.Instance.SetStates("Formation_HO");
                        }

						StartCoroutine(PutMeBack(2.0f));
					}

					// The projectile is destroyed after any hit on a live enemy, whether or not
					// the hit killed it.
					Destroy(myProjectile.transform.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Applies follower kill rewards and records the kill with PlayerGlobals. It is called once per
	/// death, before the boss and ordinary handling.
	/// </summary>
	public void OnKillPerks(Collider other)
	{
		//heal after kill
		float healCount = FollowerManager.Instance.CanHealAfterKill();
		if (healCount > 0)
		{
			Vector3 battleTextLocation = HeroScript.Instance.transform.position + new Vector3(0f, 5f, 0f);

			// Example: a heal amount of 0.3 rounds to 0 and is raised to 1.
			int diff = Mathf.Clamp(Mathf.RoundToInt(healCount), 1, 9999);
			HeroScript.Instance.ChangeHealth(-diff);

			GuiGlobals.Instance.ShowBattleText(diff.ToString(), battleTextLocation, (Color32)Color.green, 1.0f);
		}

		//steal health
		FollowerManager.Instance.StealAfterKillCount();

		//steal gold
		int goldSteal = FollowerManager.Instance.RobGoldAfterKillCount();

		if (goldSteal > 0)
		{
			ParticleSystem slashParticle = BattleObjectManager.Instance.m_Particles["Gold"];

			if (slashParticle != null)
			{
				ParticleSystem slash = Instantiate(slashParticle, transform.position, Quaternion.identity) as ParticleSystem;

				Destroy(slash.gameObject, 2.0f);
			}
		}

        FollowerManager.Instance.TakeIngredientAfterKill();

		PlayerGlobals.Instance.KillEnemy();
	}

	public float OnHitPerks(Collider other)
	{
		FollowerScript myFollower = other.GetComponent<FollowerScript>();

		if (myFollower == null)
		{
			return 0;
		}

		//during on hit perks, damage is added (NOT MULTIPLIED)

		return 0;
	}

	/// <summary>
	/// The delay lets the fling play out before the enemy is deactivated and queued again for
	/// BattleManager to reuse.
	/// </summary>
	IEnumerator PutMeBack(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		if (m_Effects != null)
		{
			Destroy(m_Effects);
		}

		BattleObjectManager.Instance.ReturnFreeEnemy(this);
	}
}
