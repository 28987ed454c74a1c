/*
 * Destroys its GameObject after Duration seconds when Duration is non-negative, and takes the
 * ParticleSystem's own duration when Duration is zero. A negative Duration keeps the object alive.
 * A stored callback runs only when ExecuteCallback is called.
 */
using UnityEngine;
using System.Collections;

public class ParticleEffectScript : MonoBehaviour {
	public float Duration;

	private VoidCallback _callback;

	// Use this for initialization
	void Start () {
		if(Duration >= 0) {
			if(Duration == 0) {
				ParticleSystem particles = this.transform.GetComponent<ParticleSystem>();
				this.Duration = particles.duration;
			}
			StartCoroutine(_DestroyAfterDuration());
		}
	}

	private IEnumerator _DestroyAfterDuration() {
		yield return new WaitForSeconds(Duration);
		Destroy(this.gameObject);
	}

	public void SetCallback(VoidCallback cb) {
		_callback = cb;
	}

	public void ExecuteCallback() {
		if(_callback != null) {
			_callback();
		}
	}
}
