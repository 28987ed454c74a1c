using UnityEngine;

/// <summary>
/// A follower's shot in battle. It flies ahead of the party until it hits an enemy, which reads
/// m_Damage and destroys it, or until its life runs out.
/// </summary>
public class ProjectileScript : MonoBehaviour
{
	public float m_Damage = 1;
	public float m_Speed = 300;
	public float m_LifeTime = 3;

	void Update()
	{
		transform.Translate(new Vector3(m_Speed * Time.deltaTime, 0, 0));

		m_LifeTime -= Time.deltaTime;
		if (m_LifeTime < 0)
		{
			Destroy(gameObject);
		}
	}
}
