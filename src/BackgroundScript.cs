/*
 * Lets the player pan the main camera by dragging the background and zoom the 2D camera with the
 * scroll wheel. Zooming runs each frame only after the world has started and while no GUI window
 * is open. Dragging moves the camera only between OnDragStart and OnDragEnd, and EnableDragging
 * and DisableDragging switch the box collider on and off.
 */
using UnityEngine;

public class BackgroundScript : MonoBehaviour
{
	private bool _isDragging;
	BoxCollider _collider;
	float _smooth = 0.25f;
	float _zoomFactor = 0.5f;
	Vector3 tempVector = Vector3.zero;

	private void Start()
	{
		_collider = transform.GetComponent<BoxCollider> ();
	}

	private void Update()
	{
		if (!GuiGlobals.Instance.IsWorldStarted ()) {
			return;
		}

		_UpdateZooming ();
	}

	private void _UpdateZooming()
	{
		if (GuiGlobals.Instance.Get2dCamera () == null) {
			return;
		}

		if (GuiGlobals.Instance.GetNumOpenWindows () > 0) {
			return;
		}

		// Scroll input is scaled by 0.5 and the result is clamped to 0.9–1.5; e.g. zoom 1.4 plus a
		// 0.4 scroll step gives 1.6, which is clamped to 1.5.
		GuiGlobals.Instance.Get2dCamera ().ZoomFactor += Input.GetAxis ("Mouse ScrollWheel") * _zoomFactor;
		GuiGlobals.Instance.Get2dCamera ().ZoomFactor = Mathf.Clamp (GuiGlobals.Instance.Get2dCamera ().ZoomFactor, 0.9f, 1.5f);
	}

	public void EnableDragging()
	{
		_collider.enabled = true;
	}

	public void DisableDragging()
	{
		_collider.enabled = false;
	}

	private void OnPress(bool isPressed)
	{
		if (isPressed) {

		} else {

		}
	}

	private void OnDragStart() 
	{
		_isDragging = true;
	}

	public virtual void _OnDrag(Vector2 delta)
	{
		// The camera moves opposite the drag at a quarter of its size, e.g. delta (100, 0) shifts
		// x by −25; x is then clamped to ±615 and y to −128..64.
		tempVector = Camera.main.transform.position - new Vector3 (delta.x * _smooth, delta.y * _smooth, 0.0f);
		if (tempVector.x < -615.0f) {
			tempVector.x = -615.0f;
		} else if (tempVector.x > 615.0f) {
			tempVector.x = 615.0f;
		}
		if (tempVector.y < -128.0f) {
			tempVector.y = -128.0f;
		} else if (tempVector.y > 64.0f) {
			tempVector.y = 64.0f;
		}
		Camera.main.transform.position = tempVector;
	}

	private void OnDrag(Vector2 delta)
	{
		// Drag deltas that arrive outside a started drag are ignored.
		if (!_isDragging) {
			return;
		}
		_OnDrag ( delta );
	}

	/// <summary>
	/// Empty virtual hook that subclasses can override to react when an object is dragged over the
	/// background.
	/// </summary>
	public virtual void _OnDragOver(GameObject draggedObject)
	{
		
	}

	private void OnDragOver(GameObject draggedObject)
	{
		_OnDragOver ( draggedObject );
	}
	
	public virtual void _OnDragOut(GameObject draggedObject)
	{
		
	}
	private void OnDragOut(GameObject draggedObject)
	{
		_OnDragOut ( draggedObject );
		
	}
	
	private void OnDragEnd() 
	{
		_isDragging = false;
	}
	private void OnDisable()
	{
	}
}
