using UnityEngine;

/// <summary>
/// The pivot of one sword swing: it turns its weapon through an arc and then removes itself.
/// </summary>
public class WeaponSpinner : MonoBehaviour
{
	public float m_SpinSpeed = 720;
	public float m_Arc = 180;

	private float _spun = 0;

	void Update()
	{
		float step = m_SpinSpeed * Time.deltaTime;
		transform.Rotate(new Vector3(0, 0, -step));

		_spun += step;
		if (_spun >= m_Arc)
		{
			Destroy(gameObject);
		}
	}
}
