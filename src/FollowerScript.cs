/*
 * Drives one follower in battle, a companion that runs alongside the hero. Awake sets acceleration
 * from the current dungeon's speed, and SetPower then turns a level into damage and power figures
 * for the follower's class. Each Update first runs that class's timed ability: a cleric heals the
 * hero, a mage or archer fires a projectile, a bard plays a particle burst. It then moves the
 * follower through the string states in m_State, using m_FollowerValue * 25 as its spacing from
 * the hero. Once the battle has ended, it only glides back into that spot behind the hero.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowerScript : MonoBehaviour {
	private float m_MaxSpeed = 75;
	public float m_Health = 50;
	public float m_MaxHealth = 50;
	public int m_Score = 0;
	public float m_Acceleration = 100;
	public int m_level = 1;
	public float m_Damage = 1;
	public float m_Defense = 1;
	
	/// <summary>
	/// Recognised values are "Normal", "Waiting" and "Formation_HO"; any other value stops the
	/// follower.
	/// </summary>
	public string m_State = "Normal";
	
	public CharacterObject m_CharacterObjectScript;
	
	private float m_Speed = 0;
	private float m_JumpSpeed = 40;
	public Constants.HeroClass m_class;
	
	public bool m_FrontLine = true;
	
	public float m_Power = 10;
	public float m_EpicPower = 20;
	public string m_CharType = "warrior00";
	
	private float m_JumpVelocity = 0;
	float m_ClericTimer = 2.0f;
	float m_ClericMaxTimer = 2.0f;
	protected List<PetScript> m_Pets = null;
	public List<ConsumePower> m_Augments;
	
	float m_ClericHealPercent = 0.02f;
	float m_MageTimer = 3.0f;
	float m_MageMaxTimer = 3.0f;
	float m_ArcherTimer = 1.5f;
	float m_ArcherMaxTimer = 1.5f;
	public WeaponSpinner m_WeaponPivotTemplate;
	
	protected WeaponSpinner currentSpinner;
	float backlinedist = 50;
	
	private float initialYLoc = 0;
	
	public int m_FollowerValue;
	float m_BardTimer = 0;
	float m_BardTimerMax = 8;
	
	public bool m_HasEpic = false;

	void Awake()
	{
		// Init upgrades and stuff
		m_Augments = new List<ConsumePower>();

		// The dungeon value overwrites any acceleration set in the inspector. On Easy it is scaled
		// by 0.9 and then clamped to 250..420, so a value of 300 becomes 270, and 200 becomes 250.
		int speed = DataGlobals.Instance.GetCurrentDungeonData().Speed;

		if(PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy)
		{
			speed = Mathf.RoundToInt(speed * 0.9f);
		}

		m_Acceleration = Mathf.Clamp(speed, 250, 420);
	}

	void Start()
	{
		initialYLoc = transform.position.y;
	}

	public void SetPower(int level)
	{
		m_level = level;
		
		// Ten is the only level threshold; it sets the epic flag but changes none of the figures
		// below.
		if(level >= 10)
		{
			m_HasEpic = true;
		}
			// The first branch that matches the enum or the character type string wins. Classes
			// whose branch leaves m_Power or m_EpicPower alone keep their field defaults.
			if(m_class == Constants.HeroClass.Warrior || m_CharType == "warrior00" || m_CharType == "warrior01")
			{
				m_Damage = level + 10;
				m_Power = level + 15;
			}
			else if(m_class == Constants.HeroClass.Mage || m_CharType == "mage00" || m_CharType == "mage01")
			{
				// For a mage, level 5 gives power 0.15 and damage 25.
				m_Power = (level * 0.02f) + 0.05f;
				m_Damage = level + 20;		
			}
			else if(m_class == Constants.HeroClass.Archer || m_CharType == "archer00" || m_CharType == "archer01")
			{
				m_Damage = level + 12;
			}
			else if(m_class == Constants.HeroClass.Cleric || m_CharType == "cleric00" || m_CharType == "cleric01")
			{
				// For a cleric this is a fraction of the hero's max health, so level 5 heals 5%
				// per tick.
				m_Power = 0.025f + (level * 0.005f);
			}
			else if(m_class == Constants.HeroClass.Fighter || m_CharType == "fighter00" || m_CharType == "fighter01")
			{
				m_Damage = level + 20;
				m_Power = level + 15;
				m_EpicPower = 45;
			}
			else if(m_class == Constants.HeroClass.Ninja || m_CharType == "ninja00" || m_CharType == "ninja01")
			{
				m_Damage = level + 5;
				m_Power = level + 5;
			}
			else if(m_class == Constants.HeroClass.Bard || m_CharType == "bard00" || m_CharType == "bard01")
			{
				m_Power = (level * 0.01f) + 0.20f;
				m_EpicPower = 0.65f;
			}
			else if(m_class == Constants.HeroClass.Pirate || m_CharType == "pirate00" || m_CharType == "pirate01")
			{
				m_Damage = level + 15;
				m_Power = (level * 0.01f) + 0.10f;
				m_EpicPower = 1.35f;
			}
	}
	
	void Update()
	{
		// Nothing runs, not even movement, until the tutorial for the current dungeon effect has
		// been seen.
		if(!PlayerGlobals.Instance.HasSeenTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect()))
		{
			return;
		}
		
		if(!BattleManager.Instance.m_BattleEnded)
		{
			if(m_class == Constants.HeroClass.Cleric || m_CharType == "cleric00" || m_CharType == "cleric01")
			{
				m_ClericTimer-=Time.deltaTime;
				
				if(m_ClericTimer <= 0)
				{
					m_ClericTimer = m_ClericMaxTimer;
					// The amount is rounded and then clamped to 1..9999, so even a tiny heal shows
					// 1.
					float healAmount = m_Power * HeroScript.Instance.m_MaxHealth;
					
					if(HeroScript.Instance.m_Health > 0)
					{
						ParticleSystem particles = BattleObjectManager.Instance.m_Particles["Heal"];
						
						if(particles != null)
						{
							// The effect is parented to the hero so it follows them, and it is
							// destroyed after one second.
							ParticleSystem particle = Instantiate(particles, HeroScript.Instance.transform.position, Quaternion.identity) as ParticleSystem;
							Destroy(particle.gameObject, 1.0f);
							particle.transform.parent = HeroScript.Instance.transform;
						}
						
						HeroScript hero = HeroScript.Instance;
						Vector3 position = hero.transform.position + new Vector3(0, 5, 0);
						int healValue = Mathf.Clamp(Mathf.RoundToInt(healAmount), 1, 9999);
						// The heal is sent as a negative change to the hero's health.
						hero.ChangeHealth(-healValue);
						
						GuiGlobals.Instance.ShowBattleText(healValue.ToString(),
																												position,
																												Color.green,
																												1.0f);
					}
				}
			}
			else if(m_class == Constants.HeroClass.Mage || m_CharType == "mage00" || m_CharType == "mage01")
			{
				m_MageTimer-=Time.deltaTime;
				
				if(m_MageTimer <= 0)
				{
					m_MageTimer = m_MageMaxTimer;
					// Damage is written onto the shared projectile template before Instantiate
					// copies it. The sound plays even when no mage projectile is set.
					ProjectileScript projectileData = BattleObjectManager.Instance.m_Projectiles[1];
					GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FIREBALL);
					
					if(projectileData != null)
					{
						projectileData.m_Damage = m_Damage;
						Instantiate(projectileData,transform.position,Quaternion.identity);
					}
				}
			}
			else if(m_class == Constants.HeroClass.Archer || m_CharType == "archer00" || m_CharType == "archer01")
			{
				m_ArcherTimer-=Time.deltaTime;
				
				if(m_ArcherTimer <= 0)
				{
					m_ArcherTimer = m_ArcherMaxTimer;
					ProjectileScript projectileData = BattleObjectManager.Instance.m_Projectiles[0];
					
					if(projectileData != null)
					{
						projectileData.m_Damage = m_Damage;
						Instantiate(projectileData,transform.position,Quaternion.identity);
						GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FHIT_1);
					}
				}
			}
			else if(m_class == Constants.HeroClass.Bard || m_CharType == "bard00" || m_CharType == "bard01")
			{
				// The timer starts at 0, so the first burst fires on the first frame. After that
				// one fires every 8 seconds, and each lasts 6.
				m_BardTimer-=Time.deltaTime;
				
				if(m_BardTimer <= 0)
				{
					m_BardTimer = m_BardTimerMax;
					ParticleSystem particles = BattleObjectManager.Instance.m_Particles["Music"];
					
					if(particles != null)
					{
						ParticleSystem particle = Instantiate(particles, transform.position, Quaternion.identity) as ParticleSystem;
						GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FRIEND_BELL);
						particle.transform.parent = transform;
						Destroy(particle.gameObject, 6);
					}
				}
			}
		
		if(m_FrontLine)
		{
			
			if(m_State=="Normal")
			{
				// Movement comes before acceleration, so this frame uses last frame's speed, which
				// a PushBack may have set.
				transform.Translate(new Vector3(m_Speed*Time.deltaTime,0,0));
				
				m_Speed+=m_Acceleration*Time.deltaTime;
				if(m_Speed>m_MaxSpeed)
				{
					m_Speed=m_MaxSpeed;
				}
			}
			else if(m_State=="Waiting")
			{
				m_Speed = 0;
				
				float hereroDist = (transform.position - HeroScript.Instance.transform.position).magnitude;
				
				// Moving resumes at full speed only once the hero is farther away than the
				// follower's spacing and the follower is to the hero's left.
				if(hereroDist > m_FollowerValue * 25)
				{
					if(transform.position.x < HeroScript.Instance.transform.position.x)
					{
						m_State ="Normal";
						m_Speed = m_MaxSpeed;
					}
				}
			}
			else if(m_State=="Formation_HO")
			{
				// Each frame covers 5% of the gap to the formation spot, so the approach slows as
				// it nears.
				transform.position = Vector3.Slerp(transform.position, HeroScript.Instance.transform.position - new Vector3(m_FollowerValue * 25, 0, 0), 0.05f);
			}
			else
			{
				m_Speed = 0;
			}
		}
		else
		{
			if(m_State=="Normal")
			{
				transform.Translate(new Vector3(m_Speed*Time.deltaTime,0,0));
				
				m_Speed+=m_Acceleration*Time.deltaTime;
				if(m_Speed>m_MaxSpeed)
				{
					m_Speed=m_MaxSpeed;
				}
				
				float hereroDist = (transform.position - HeroScript.Instance.transform.position).magnitude;
				
				// The back line stops at spacing + 40 and resumes past spacing + 50. The 10-unit
				// gap keeps it from flipping state every frame. With m_FollowerValue 2, it waits
				// below 90 and runs again above 100.
				if(hereroDist < m_FollowerValue * 25 + (backlinedist - 10))
				{
					m_State ="Waiting";
				}
			}
			else if(m_State=="Waiting")
			{
				m_Speed = 0;				
				float hereroDist = (transform.position - HeroScript.Instance.transform.position).magnitude;
				
				if(hereroDist > m_FollowerValue * 25 + backlinedist)
				{
					m_State ="Normal";
					m_Speed = m_MaxSpeed;
				}
			}
			else if(m_State=="Formation_HO")
			{
				float xOffset = m_FollowerValue * 25 + backlinedist;
				transform.position = Vector3.Slerp(transform.position, HeroScript.Instance.transform.position - new Vector3(xOffset, 0, 0), 0.05f);
			}
			else
			{
				m_Speed = 0;
			}
		}
		}
		else
		{
			// After the battle, every follower glides to the front-line spacing, whatever its
			// m_FrontLine value.
			transform.position = Vector3.Slerp(transform.position, HeroScript.Instance.transform.position - new Vector3(m_FollowerValue * 25, 0, 0), 0.05f);
		}
	}
	
	public void PushBack(float setSpeed)
	{
		// Overrides speed for one frame: in Normal, acceleration then climbs back to m_MaxSpeed,
		// and a negative value moves the follower backwards first.
		m_Speed = setSpeed;
	}
	
	public void SwingSword ()
	{
		// Only one spinner exists at a time; starting a new swing destroys the previous one.
		if (currentSpinner != null)
		{
			Destroy (currentSpinner.gameObject);
		}
		currentSpinner = Instantiate(m_WeaponPivotTemplate, new Vector3(0, 0, 0), Quaternion.identity) as WeaponSpinner;
		currentSpinner.transform.parent = transform;
		currentSpinner.transform.localPosition = new Vector3 (0, 6, 0);
		currentSpinner.transform.localEulerAngles = new Vector3 (0, 0, 0);
		
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.HIT);
		
		// Range(0, 100) returns 0..99, so the taunt shows on about 10% of swings.
		if(Random.Range(0, 100) < 10)
		{
			transform.Find("Character").GetComponent<CustomerCharacterObject>().ForceShowText("Take that!", 1.2f);
		}
	}
	
	public void SetText(string text, float duration)
	{
		// Needs a child named "Character" with a CustomerCharacterObject on it.
		transform.Find("Character").GetComponent<CustomerCharacterObject>().ForceShowText(text, duration);
	}
}
