/*
 * Holds the shared battle objects: a name-to-particle lookup built from inspector entries, and a
 * queue of inactive enemies. Enemies are deactivated while queued and activated when taken out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An inspector pair that names a particle prefab for lookup by string.
/// </summary>
[System.Serializable]
public class ParticleInfo
{
	private ParticleInfo()
	{
	}

	public string m_ParticleName;
	public ParticleSystem m_ParticleSystem;
}

public class BattleObjectManager : MonoBehaviour
{
	public List<ParticleInfo> m_Particleinfos;

	public static BattleObjectManager Instance;

	public Queue<EnemyScript> m_EnemyQueue = new Queue<EnemyScript>();
	public Dictionary<string, ParticleSystem> m_Particles = new Dictionary<string, ParticleSystem>();

	public List<ProjectileScript> m_Projectiles = new List<ProjectileScript>();
	
	void Awake()
	{
		Instance = this;

		for (int i = 0; i < m_Particleinfos.Count; i++)
		{
			// Dictionary.Add throws if two entries share a name.
			m_Particles.Add(m_Particleinfos[i].m_ParticleName, m_Particleinfos[i].m_ParticleSystem);
		}
	}

	void Start ()
	{
	}

	void Update()
	{
	}

	public EnemyScript GetFreeEnemy()
	{
		if (m_EnemyQueue.Count > 0)
		{
			EnemyScript thisEnemy = m_EnemyQueue.Dequeue();
			thisEnemy.gameObject.SetActive(true);
			return thisEnemy;
		}

		// Callers must handle null when every pooled enemy is in use.
		return null;
	}

	public int GetNumberOfActiveEnemies()
	{
		// Example: a pool of 5 with 2 queued means 3 enemies are out.
		return BattleManager.Instance.m_MaxEnemyNumber - m_EnemyQueue.Count;
	}

	public void ReturnFreeEnemy(EnemyScript thisEnemy)
	{
		thisEnemy.gameObject.SetActive(false);
		m_EnemyQueue.Enqueue(thisEnemy);
	}
}
