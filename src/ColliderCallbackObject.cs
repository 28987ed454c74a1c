/*
 * Stores an item id and sprite name and, when a press on this object is released, passes both to a
 * registered two-argument callback. SetItemAndSprite can also swap the tk2dSprite on this object
 * when replaceSprite is true.
 */
using UnityEngine;

public class ColliderCallbackObject : MonoBehaviour {
    protected string _item;
    protected string _itemSprite;
    protected GenericCallbackDouble<string> _pressCallback;
    public void SetItemAndSprite(string id, string sprite, bool replaceSprite = false)
    {
        _item = id;
        _itemSprite = sprite;
        if (replaceSprite == true) {
            if (transform.GetComponent<tk2dSprite>() != null)
          		transform.GetComponent<tk2dSprite>().SetSprite(sprite);
        }
    }

    public void SetPressCallback(GenericCallbackDouble<string> cb)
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
                _pressCallback(_item, _itemSprite);
        }
    }



}
