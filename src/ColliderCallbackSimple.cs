/*
 * Calls a registered no-argument callback when a press on this object is released; press-down is
 * ignored.
 */
using UnityEngine;

public class ColliderCallbackSimple : MonoBehaviour {
    protected VoidCallback _pressCallback;
    public void SetPressCallback(VoidCallback cb)
    {
        _pressCallback = cb;
    }

    private void OnPress(bool isPressed)
    {
        if (isPressed == true)
        {

        }
        else
        {
            if (_pressCallback != null)
                _pressCallback();
        }
    }
}
