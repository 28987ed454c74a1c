/*
 * Wall trigger that forwards colliders tagged as characters to the callback given in Initialize;
 * EnableCollider switches the BoxCollider that Start fetches.
 */
using UnityEngine;

public class ShopWallScript : MonoBehaviour 
{
	GenericCallback<Collider> _triggerEnterCallback;
	BoxCollider _collider;

	void Start () 
	{
		_collider = GetComponent<BoxCollider>();
	}

	void Update () 
	{
	
	}

	public void Initialize(GenericCallback<Collider> triggerEnter)
	{
		_triggerEnterCallback = triggerEnter;
	}

	/// <summary>
	/// Relies on _collider being set in Start, so it must not be called before Start has run.
	/// </summary>
	public void EnableCollider(bool b=true)
	{
		_collider.enabled = b;
	}

	void OnTriggerEnter(Collider other) 
	{
		if (_triggerEnterCallback != null && other.gameObject.tag == DataGlobals.Instance.GetUnityTagString(Constants.UnityTag.Character))
		{
			_triggerEnterCallback(other);
		}
    }

	void OnTriggerStay(Collider other) 
	{
    }

	void OnTriggerExit(Collider other) 
	{
    }
}
