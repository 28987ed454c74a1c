/*
 * Moves a projectile each frame, counts down its lifetime, and tests it against every piece of
 * every inventory item, destroying both the bullet and the first item it lands inside.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

	public Vector3 m_Velocity = new Vector3(0,0,0);
	public Vector3 m_Acceleration = new Vector3(0,0,0);
	public float m_LifeTime = 10000;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		m_LifeTime -= Time.deltaTime;
		if(m_LifeTime < 0) {
			Destroy(this.gameObject);
		}
		this.transform.position += m_Velocity;
		m_Velocity += m_Acceleration * Time.deltaTime;
		CollisionLogic();

	}

	public void CollisionLogic() {
		Vector3 pos = this.transform.position;
		for(int i =0; i < InventoryScript.Instance.m_InventoryItems.Count; i++) {
			LootObject l = InventoryScript.Instance.m_InventoryItems[i];
			for(int k = 0; k < l.m_Pieces.Count; k++) {
				ItemGrid g = l.m_Pieces[k];
				Vector3 boxpos = g.transform.position;
				float gsize = InventoryScript.Instance.m_CellSize * 0.5f;
				// Hit area is a square of side m_CellSize centred on the piece, in x and y only;
				// with cell size 1 a bullet must be strictly within 0.5 of the centre.
				if(pos.x < boxpos.x + gsize && pos.x > boxpos.x - gsize
				   && pos.y < boxpos.y + gsize && pos.y > boxpos.y - gsize) {
					l.DestroyMe();
					Destroy(this.gameObject);
					// Returning ends both loops, so only the first item hit is destroyed.
					return;
				}
			}
		}
	}

}
