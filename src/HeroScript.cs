using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player in a dungeon battle. The hero walks ahead into the enemies, swings at each one it
/// meets and is pushed back when it survives. Health starts at the character's HP; ChangeHealth
/// takes damage as a positive amount and healing as a negative one, and shows the result on the
/// puzzle UI's health bar. Attack and defence add the character's stats, gear and the consumables
/// used this battle (m_Augments); defence also adds the timed buffs.
/// </summary>
public class HeroScript : MonoBehaviour
{
	public static HeroScript Instance;

	/// <summary>
	/// Max health lost each time an Item_Death dungeon takes a piece.
	/// </summary>
	private const float ITEM_DEATH_HEALTH_LOSS = 5f;

	private float m_MaxSpeed = 75;
	public float m_Health = 100;
	public float m_MaxHealth = 100;
	public int m_Score = 0;
	public float m_Acceleration = 100;
	public List<ConsumePower> m_Augments;
	public WeaponSpinner m_WeaponPivotTemplate;

	private float m_Speed = 0;
	protected List<PetScript> m_Pets = null;
	protected WeaponSpinner currentSpinner;
	private List<SimpleBuff> _tempBuffs;

	#region Unity messages
	void Awake()
	{
		Instance = this;

		m_Augments = new List<ConsumePower>();
		_tempBuffs = new List<SimpleBuff>();

		// The same pace as the followers, so they keep their places behind the hero.
		int speed = DataGlobals.Instance.GetCurrentDungeonData().Speed;
		if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy)
		{
			speed = Mathf.RoundToInt(speed * 0.9f);
		}
		m_Acceleration = Mathf.Clamp(speed, 250, 420);
	}

	void Start()
	{
		m_MaxHealth = PlayerGlobals.Instance.GetCharacterHP();
		m_Health = m_MaxHealth;

		// The active pets join the battle with the hero, each on its menu button.
		m_Pets = GuiGlobals.Instance.SetPuzzlePetButtons();
	}

	void Update()
	{
		_UpdateTempBuffs();

		// Like the followers, the hero waits for the dungeon's tutorial to be seen.
		if (!PlayerGlobals.Instance.HasSeenTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect()))
		{
			return;
		}
		if (BattleManager.Instance.m_BattleEnded || m_Health <= 0)
		{
			return;
		}

		transform.Translate(new Vector3(m_Speed * Time.deltaTime, 0, 0));

		m_Speed += m_Acceleration * Time.deltaTime;
		if (m_Speed > m_MaxSpeed)
		{
			m_Speed = m_MaxSpeed;
		}
	}
	#endregion

	#region health
	/// <summary>
	/// Positive amounts hurt, negative ones heal up to the maximum. Health may fall below zero;
	/// the callers decide what a loss is.
	/// </summary>
	public void ChangeHealth(float damage)
	{
		m_Health -= damage;
		if (m_Health > m_MaxHealth)
		{
			m_Health = m_MaxHealth;
		}
		GuiGlobals.Instance.UpdateHealth(m_Health / m_MaxHealth, damage > 0);
	}

	public float GetCurrentFloatHealth()
	{
		return m_Health;
	}

	public int GetCurrentIntHealth()
	{
		return Mathf.RoundToInt(m_Health);
	}

	public float GetMaxHealth()
	{
		return m_MaxHealth;
	}

	/// <summary>
	/// In an Item_Death dungeon each piece that is lost costs some max health.
	/// </summary>
	public void ReduceMaxHealth()
	{
		m_MaxHealth -= ITEM_DEATH_HEALTH_LOSS;
		ChangeHealth(0);
	}
	#endregion

	#region combat
	public float GetTotalDamage()
	{
		return PlayerGlobals.Instance.GetStrBonus() + PlayerGlobals.Instance.GetSelfWeaponAttack()
			+ _GetAugmentTotal(Constants.ConsumeType.Attack);
	}

	public float GetTotalDefense()
	{
		return PlayerGlobals.Instance.GetDefBonus() + PlayerGlobals.Instance.GetSelfArmorDefense()
			+ _GetAugmentTotal(Constants.ConsumeType.Defense) + _GetTempBuffTotal("defense");
	}

	/// <summary>
	/// Sets the walking speed; a negative one knocks the hero back, and it speeds up again.
	/// </summary>
	public void PushBack(float setSpeed)
	{
		m_Speed = setSpeed;
	}

	public void SwingSword()
	{
		// Only one weapon spinner exists at a time.
		if (currentSpinner != null)
		{
			Destroy(currentSpinner.gameObject);
		}
		currentSpinner = Instantiate(m_WeaponPivotTemplate, new Vector3(0, 0, 0), Quaternion.identity) as WeaponSpinner;
		currentSpinner.transform.parent = transform;
		currentSpinner.transform.localPosition = new Vector3(0, 6, 0);
		currentSpinner.transform.localEulerAngles = new Vector3(0, 0, 0);

		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.HIT);
	}

	/// <summary>
	/// Adds amount to the stat for time seconds; the warriors' shield buffs "defense".
	/// </summary>
	public void AddTempBuff(string stat, float time, float amount)
	{
		SimpleBuff buff = new SimpleBuff();
		buff.id = stat;
		buff.duration = time;
		buff.amount = amount;
		_tempBuffs.Add(buff);
	}

	private void _UpdateTempBuffs()
	{
		for (int i = _tempBuffs.Count - 1; i >= 0; i--)
		{
			_tempBuffs[i].duration -= Time.deltaTime;
			if (_tempBuffs[i].duration <= 0)
			{
				_tempBuffs.RemoveAt(i);
			}
		}
	}

	private float _GetTempBuffTotal(string stat)
	{
		float total = 0;
		foreach (SimpleBuff buff in _tempBuffs)
		{
			if (buff.id == stat)
			{
				total += buff.amount;
			}
		}
		return total;
	}

	private int _GetAugmentTotal(Constants.ConsumeType type)
	{
		int total = 0;
		foreach (ConsumePower power in m_Augments)
		{
			total += power.ReturnAugmentValue(type);
		}
		return total;
	}
	#endregion
}
