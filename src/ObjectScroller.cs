/*
 * Jumps this object forward by m_NumberOfTiles × m_TileSize (1280 with the defaults) whenever it
 * lags more than m_DistanceFromPlayerBeforeTeleport behind the hero on x, so tiles keep
 * leapfrogging ahead. Start fetches the hero's transform.
 */
using UnityEngine;

public class ObjectScroller : MonoBehaviour
{
	public UnityEngine.Transform m_PlayerObject;
	public float m_DistanceFromPlayerBeforeTeleport;
	private float m_DistanceToTeleport;
	public float m_NumberOfTiles = 5;
	public float m_TileSize = 256;

	// Use this for initialization
	void Start () {
		m_PlayerObject = HeroScript.Instance.gameObject.transform;
		m_DistanceToTeleport = m_NumberOfTiles * m_TileSize;
	}
	
	// Update is called once per frame
	void Update () {
		if (m_PlayerObject != null)
		{
			if (this.transform.position.x + m_DistanceFromPlayerBeforeTeleport < m_PlayerObject.position.x) {
				this.transform.position  += new Vector3(m_DistanceToTeleport,0,0);
			}
		}
	}
}
