using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the shop's walking and clickable objects (CharacterObject, ClickableObject). Their
/// coroutines wait with WaitForSeconds, which keeps counting while the shop is paused, so they
/// yield _sync() after each wait to hold until the shop runs again.
/// </summary>
public class BaseObject : MonoBehaviour
{
	#region teardown
	/// <summary>
	/// Removes the object; subclasses override this with their own teardown.
	/// </summary>
	public virtual void _OnDestroy()
	{
		Destroy(gameObject);
	}

	public void DestroyYoSelf()
	{
		_OnDestroy();
	}
	#endregion

	#region pause
	/// <summary>
	/// Yielded inside coroutines: ends at once unless a shop is open and paused, else when the
	/// shop runs again.
	/// </summary>
	protected Coroutine _sync()
	{
		return StartCoroutine(_WaitWhileShopPaused());
	}

	private IEnumerator _WaitWhileShopPaused()
	{
		while (GuiGlobals.Instance.IsWorldStarted() && GuiGlobals.Instance.IsPaused())
		{
			yield return null;
		}
	}
	#endregion
}
