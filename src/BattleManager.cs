/*
 * Runs one dungeon battle from start to result. Start builds a pool of offscreen enemies sized
 * from the dungeon data. `_SetAllProps` waits for the GUI, then sets up the scene, the spawn start
 * point and the wave limit. Update then places pooled enemies to the right at a fixed interval:
 * ordinary ones first, then a single boss. Kills feed AddKillCount. FinishedFight or EscapeFight
 * set `m_BattleEnded`, which stops spawning. Each then starts a coroutine that shows results,
 * waits for the current dungeon id to clear and returns to the world map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. EnemyScript and BattleObjectManager reach the battle through this field.
	/// </summary>
	public static BattleManager Instance;

	public EnemyScript m_EnemyTemplate;
	/// <summary>
	/// Seconds since the last spawn attempt. Update adds Time.deltaTime to it and sets it back to 0
	/// after each attempt, whether or not an enemy was placed.
	/// </summary>
	private float m_CurrentSpawnTimer;

	/// <summary>
	/// Pool size. Start overwrites the inspector value with the dungeon's EnemyCount before
	/// creating that many enemies.
	/// </summary>
	public int m_MaxEnemyNumber = 50;
    public float m_SpawnerDelay = 0.37f;
	public ScenePropManager m_SceneManager;

    /// <summary>
    /// Number of spawns placed so far. It goes up only when an enemy was actually taken from the
    /// pool.
    /// </summary>
    public int m_enemyWaveCount;
    
	/// <summary>
	/// Last ordinary wave index plus one, and the index at which the boss appears. It stays 1 until
	/// `_SetAllProps` copies the dungeon's EnemyCount.
	/// </summary>
	protected int m_MaxEnemyWaveCount = 1;

	/// <summary>
	/// Each spawn adds to this x position, so enemies line up further right one after another.
	/// </summary>
	private Vector3 m_LastPositionSpawned = new Vector3(-10000, 0, 0);

    public bool m_BattleEnded;
    public bool m_PlayerWon;

    protected int _enemiesKilled;

	public GameObject m_ChestTemplate;
    protected GameObject _darkness;

    private DungeonData m_currentDungeonData;

    void Awake()
    {
        Instance = this;
    
        // The "Darkness" child must exist, or `.gameObject` throws here. It is hidden in Start and
        // shown again when a battle ends.
        _darkness = transform.Find("Darkness").gameObject;
    }

	void Start () {

        Time.timeScale = 1.0f;

        _enemiesKilled = 0;

        // The pool holds exactly EnemyCount enemies. The boss can only spawn once a killed enemy
        // has come back through EnemyScript.PutMeBack.
        m_MaxEnemyNumber = DataGlobals.Instance.GetDungeonDataById(PlayerGlobals.Instance.GetCurrentDungeonId()).EnemyCount;

        for (int i = 0; i < m_MaxEnemyNumber; i++)
        {
            EnemyScript newEnemy;

            // Created at the same offscreen spot EnemyScript.Reset uses. They are then deactivated
            // and queued by ReturnFreeEnemy.
            newEnemy = Instantiate(m_EnemyTemplate, new Vector3(-1000, -1050f, 0), Quaternion.identity) as EnemyScript;
            BattleObjectManager.Instance.ReturnFreeEnemy(newEnemy);
        }

	    //this is for the tutorials
		if(!PlayerGlobals.Instance.HasSeenTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect()))
		{
			GuiGlobals.Instance.ShowCurrentDungeonTutorial();
		}

        _darkness.SetActive(false);

	    // Prop and spawn setup runs as a coroutine because it must wait until the GUI reports it
	    // is initialised.
	    StartCoroutine(_SetAllProps());
        
        GuiGlobals.Instance.ForceHide2DTooltip();
	}

	IEnumerator _SetAllProps()
	{
		while (!GuiGlobals.Instance.IsGuiInit())
		{
			yield return null;
		}
		
        m_currentDungeonData = DataGlobals.Instance.GetCurrentDungeonData();

        var allProps = m_currentDungeonData.props;

        foreach (string propId in allProps)
		{
			PropProperty thisProp = new PropProperty();

			thisProp.SetPropProperty(propId, 50, 50, 40);

			m_SceneManager.AddProp(thisProp);
		}

        m_SceneManager.SetBackgroundTexture(m_currentDungeonData.background);
        m_SceneManager.SetGroundTexture(m_currentDungeonData.ground);

		m_SceneManager.CreateAllProps();

        // Starts 50 units behind the hero in x. With the ordinary 275 step, the first enemy lands
        // 225 units ahead of the hero.
        m_LastPositionSpawned = HeroScript.Instance.transform.position - new Vector3(50.0f, 0.0f, 5.0f);
        // A value far above `m_SpawnerDelay`, so the first spawn happens on the first Update after
        // the guards pass.
        m_CurrentSpawnTimer = 100f;
        
        // Copied here together with `m_currentDungeonData`, which is why Update's null check on
        // the data also guards this limit.
        m_MaxEnemyWaveCount = m_currentDungeonData.EnemyCount;

        if (PlayerGlobals.Instance.GetCurrentDungeonId().Contains("cave"))
        {
            GuiGlobals.Instance.PlayMusic(Constants.Music.BOSS);
        }
        else
        {
            GuiGlobals.Instance.PlayMusic(Constants.Music.BATTLE);
        }
    }

    void Update () 
	{
        if (m_BattleEnded)
        {
            return;
        }

		//can't let enemies attack while trying to decide the first time
		if(!PlayerGlobals.Instance.HasSeenTutorial(PlayerGlobals.Instance.GetCurrentDungeonEffect()))
		{
			return;
		}

	    // _SetAllProps sets the data, the spawn start point and the wave limit in one step.
	    if (m_currentDungeonData == null)
	        return;

	    m_CurrentSpawnTimer += Time.deltaTime;

        // Spawning runs while the wave count has not passed the limit. With EnemyCount 5, counts 0
        // to 4 give five ordinary enemies and count 5 gives the boss. Count 6 then fails this
        // test, so spawning stops for good.
        if (m_CurrentSpawnTimer > m_SpawnerDelay && m_MaxEnemyWaveCount >= m_enemyWaveCount)
        {
	        int enemyCount = 1;

	        bool enemySpawned = false;

			//spawn
			if (m_MaxEnemyWaveCount == m_enemyWaveCount)
			{
				// An empty pool returns null. `enemySpawned` then stays false and the boss is
				// tried again after the next delay.
				EnemyScript thisEnemy = BattleObjectManager.Instance.GetFreeEnemy();

				if (thisEnemy != null)
				{
					m_LastPositionSpawned += new Vector3(225f, 0, 0);

					// Reset sets `m_Life` to 5 and clears `m_Boss`, so it must run before the boss
					// flag and stats are written below.
					thisEnemy.Reset();
					thisEnemy.transform.position = m_LastPositionSpawned;
					thisEnemy.transform.Translate(0, -5, 0);
					thisEnemy.m_Boss = true;

					tk2dSpriteAnimator animator = thisEnemy.GetComponent<tk2dSpriteAnimator>();
					EnemyData myData = DataGlobals.Instance.GetEnemyDataById(m_currentDungeonData.GetBossId());
					PlayerGlobals.Instance.AddSeenEnemy(m_currentDungeonData.GetBossId()); // add boss enemy to seen enemy database

					tk2dSprite thisSprite = thisEnemy.GetComponent<tk2dSprite>();
					thisSprite.SetSprite(thisSprite.GetSpriteIdByName(myData.sprite));

					thisSprite.color = myData.TintColor;

					animator.Play(myData.animator);

					enemySpawned = true;

					//modify boss attribute
					thisEnemy.m_Life = myData.hp;
					// Boss hp is taken straight from its data. Unlike ordinary enemies it does not
					// pass through `_UpdateEnemyHP`.
					thisEnemy.m_MaxHealth = myData.hp;
					thisEnemy.m_Attack = myData.attack;

					//the blue dragon boss has an aura attached
				    if (m_currentDungeonData.GetBossId() == "dragon_blue00")
				    {
				        // The dictionary indexer throws if "DragonAura" was not registered in
				        // BattleObjectManager. The null check only catches a registered null
				        // entry.
				        ParticleSystem blue_aura = BattleObjectManager.Instance.m_Particles["DragonAura"];

				        if (blue_aura != null)
				        {
				            ParticleSystem aura = Instantiate(blue_aura, transform.position, Quaternion.identity) as ParticleSystem;
				            aura.transform.position = thisEnemy.transform.position + new Vector3(0, 28.0f, 0);

                            // Parented so the aura moves with the boss. It sits 28 units above the
                            // boss's position.
                            aura.transform.parent = thisEnemy.transform;
				        }
				    }
				}
			}
			else
			if (m_MaxEnemyWaveCount > m_enemyWaveCount)
			{
				// `enemyCount` is fixed at 1, so each ordinary wave places one enemy.
				for (int i = 0; i < enemyCount; i++)
				{
					EnemyScript thisEnemy = BattleObjectManager.Instance.GetFreeEnemy();

					if (thisEnemy != null)
					{
						m_LastPositionSpawned += new Vector3(275f, 0, 0);
						
						thisEnemy.Reset();
						thisEnemy.transform.position = m_LastPositionSpawned;
						thisEnemy.transform.Translate(0, -5, 0);

						enemySpawned = true;

						tk2dSprite thisSprite = thisEnemy.GetComponent<tk2dSprite>();
						tk2dSpriteAnimator animator = thisEnemy.GetComponent<tk2dSpriteAnimator>();

						// this is where we begin determining what enemy to show
						string enemyId = m_currentDungeonData.GetRandomEnemyId();
						PlayerGlobals.Instance.AddSeenEnemy(enemyId); // add enemy to seen enemy database

						EnemyData myData = DataGlobals.Instance.GetEnemyDataById(enemyId);

						thisSprite.SetSprite(thisSprite.GetSpriteIdByName(myData.sprite));
						thisSprite.color = myData.TintColor;

						animator.Play(myData.animator);

						// Both values come from the same reduced hp, so the enemy starts at full
						// health.
						thisEnemy.m_Life = _UpdateEnemyHP(myData.hp);
                        thisEnemy.m_MaxHealth = _UpdateEnemyHP(myData.hp);
						thisEnemy.m_Attack = myData.attack;
					}
				}
			}

	        // The counter only advances on a real spawn. An empty pool therefore delays the wave
	        // instead of skipping it.
	        if (enemySpawned)
	            m_enemyWaveCount++;
	        
            m_CurrentSpawnTimer = 0;
        }
    }

	/// <summary>
	/// Reduces base hp by the dungeon item's flat and percent augments, never going below 1.
	/// Example: hp 40 with a flat 5 and a percent 25 gives 5 + 10 = 15, so the result is 25. With
	/// no dungeon item the hp is returned unchanged.
	/// </summary>
	public int _UpdateEnemyHP(int hp)
	{
		int enemyHp = hp;
        int puzzleMod = 0;

        string currItem = PlayerGlobals.Instance.GetDungeonItem();

        if (currItem != null)
        {
            EquipmentData currDungeonItem = DataGlobals.Instance.GetEquipmentById(currItem);
	        ConsumePower curPower = DataGlobals.Instance.GetConsumePowerById(currDungeonItem.consume_type);
	        if (curPower != null)
	        {
		        foreach (KeyValuePair<Constants.ConsumeType, int> pair in curPower.GetAugmentTable())
		        {
			        switch (pair.Key)
			        {
				        // reduce enemy hp
					        case Constants.ConsumeType.HP_Reduce_Flat:
						        puzzleMod += pair.Value;
					        break;
					        case Constants.ConsumeType.HP_Reduce_Percent:
						        // The percent is taken of the unreduced hp and rounded, then added
						        // to the flat amount.
						        puzzleMod += Mathf.RoundToInt(hp * (pair.Value / 100.0f));
					        break;
			        }
		        }
	        }

        }
		// Reductions of 12 against hp 10 still leave 1 hp.
		enemyHp = Mathf.Max(1, enemyHp - puzzleMod);

	    return enemyHp;
	}

	/// <summary>
	/// Credits n kills and exploration points, then heals the hero from the dungeon item's heal
	/// augments. It returns the running kill total.
	/// </summary>
	public int AddKillCount(int n = 1)
	{
        PlayerGlobals.Instance.AddExplorationPoints(n);
		_enemiesKilled += n;

		float powerUpMod = 0;
        string currItem = PlayerGlobals.Instance.GetDungeonItem();
        

        if (currItem != null)
        {
            EquipmentData currDungeonItem = DataGlobals.Instance.GetEquipmentById(currItem);

            ConsumePower curPower = DataGlobals.Instance.GetConsumePowerById(currDungeonItem.consume_type);

            if (curPower != null)
            {
                foreach (KeyValuePair<Constants.ConsumeType, int> pair in curPower.GetAugmentTable())
                {
                    switch (pair.Key)
                    {
                        //gain hp after each kill
                        case Constants.ConsumeType.HoT_Flat:
                            powerUpMod += pair.Value;
                            break;
                        case Constants.ConsumeType.HoT_Percent:
                            // Example: max health 200 with a percent 10 adds 20. Together with a
                            // flat 3 that makes 23.
                            powerUpMod += HeroScript.Instance.GetMaxHealth() * (pair.Value / 100.0f);
                            break;
                    }
                }
            }
        }
		// ChangeHealth treats positive values as damage, so the sum is negated to heal.
		// ChangeHealth is still called when the sum is 0.
		powerUpMod = -powerUpMod;
		HeroScript.Instance.ChangeHealth(powerUpMod);

		return _enemiesKilled;
	}

	public float GetPercentBattleTimeline()
	{
		// Kills over the wave limit. Example: 3 kills with EnemyCount 5 gives 0.6. Boss kills
		// don't call AddKillCount, so they don't count here.
		return (float)_enemiesKilled / (float)m_MaxEnemyWaveCount;
	}

	/// <summary>
	/// Ends the battle once per call. Setting `m_BattleEnded` stops Update from spawning. The
	/// result sequence then starts after a short delay.
	/// </summary>
	public void FinishedFight(bool playerWon)
	{
		GuiGlobals.Instance.SetEvaluatedEvent(false);

		m_PlayerWon = playerWon;

		m_BattleEnded = true;

	    if (!m_PlayerWon)
	    {
	        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.DEFEAT, 0);
	    }

        StartCoroutine(FinishedSequence());
	}

    /// <summary>
    /// Leaves `m_PlayerWon` as it was, so DidYouLose afterwards reports its negation.
    /// </summary>
    public void EscapeFight()
    {
        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FRIEND_ESCAPE2, 0);

		GuiGlobals.Instance.SetEvaluatedEvent(false);

		m_BattleEnded = true;

		StartCoroutine(FinishedSequenceEscape());
    }
    
	/// <summary>
	/// Before the battle ends this is always false, whatever `m_PlayerWon` holds.
	/// </summary>
	public bool DidYouLose()
	{
		if (m_BattleEnded)
			return !m_PlayerWon;

		return false;
    }

    IEnumerator FinishedSequence()
	{
		// Waits three seconds before showing results.
		yield return new WaitForSeconds(3.0f);

		if (m_PlayerWon)
		{
            // Loot is collected and the dungeon completed only on a win. The results screen is
            // shown either way.
            InventoryScript.Instance.GetAllTheLoot();
            
            PlayerGlobals.Instance.CompleteCurrentDungeon();
		}

        GuiGlobals.Instance.ShowResultsScreen(InventoryScript.Instance.ReturnAllItems(), InventoryScript.Instance.ReturnAllItems(), InventoryScript.Instance.TallyGoldEarned(), InventoryScript.Instance.ReturnAllUsedItems(), m_PlayerWon);

        // Polls once per frame until the current dungeon id is cleared. Only then does the day
        // advance and the world map open.
        while (PlayerGlobals.Instance.GetCurrentDungeonId() != null)
        {
            yield return null;
        }

        PlayerGlobals.Instance.PassDays(1);

        GuiGlobals.Instance.ShowPuzzleMenu(false);
        GuiGlobals.Instance.ShowWorldMap();

        GuiGlobals.Instance.ShowPuzzleUI(false);

        _darkness.SetActive(true);

		Debug.Log("Got out of null in BattleManager");
	}

    IEnumerator FinishedSequenceEscape()
    {
        yield return new WaitForSeconds(4.0f);
        
        // Unlike a loss, an escape keeps the loot gathered so far.
        InventoryScript.Instance.GetAllTheLoot();

        GuiGlobals.Instance.ShowResultsScreenEscape(InventoryScript.Instance.ReturnAllItems(), InventoryScript.Instance.ReturnAllItems(), InventoryScript.Instance.TallyGoldEarned(), InventoryScript.Instance.ReturnAllUsedItems(), true, true);
       
        while (PlayerGlobals.Instance.GetCurrentDungeonId() != null)
        {
            yield return null;
        }

        PlayerGlobals.Instance.PassDays(1);

        GuiGlobals.Instance.ShowPuzzleMenu(false);
        GuiGlobals.Instance.ShowWorldMap();

        GuiGlobals.Instance.ShowPuzzleUI(false);

        _darkness.SetActive(true);
    }

    /// <summary>
    /// Plays a sound and spawns a chest at the given point. The explosion effect is destroyed after
    /// 2 seconds, while the chest is left in the scene.
    /// </summary>
    public void CreateChest(Vector3 thisLocation)
    {
        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.POSITIVE, 1);
        //spawn treasure chest
        GameObject chest = Instantiate(m_ChestTemplate, thisLocation, Quaternion.identity) as GameObject;
        
        ParticleSystem explosionBoom = BattleObjectManager.Instance.m_Particles["Explosion"];
        if (explosionBoom != null)
        {
            ParticleSystem explosion = Instantiate(explosionBoom, thisLocation, Quaternion.identity) as ParticleSystem;
            Destroy(explosion.gameObject, 2.0f);
        }
    }
}
