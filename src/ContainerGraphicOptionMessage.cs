/*
 * Option message that can also show a sprite and an optional Man figure next to its text.
 */
using UnityEngine;

public class ContainerGraphicOptionMessage : ContainerSimpleOptionMessage
{
    private tk2dSprite _sprite;

    private tk2dSprite _man;

    /// <summary>
    /// Both sprites start hidden, so a message with no graphic shows neither until SetSprite turns
    /// them on.
    /// </summary>
    public override void _OnAwake()
    {
        _sprite = transform.Find("Sprite").GetComponent<tk2dSprite>();
        _sprite.gameObject.SetActive(false);

        _man = transform.Find("Man").GetComponent<tk2dSprite>();
        _man.gameObject.SetActive(false);

        base._OnAwake();
    }

    /// <summary>
    /// A null id hides both sprites, whatever showMan says. Otherwise the sprite is set and shown,
    /// and Man follows showMan.
    /// </summary>
    public void SetSprite(string sId, bool showMan)
    {
        if (sId != null)
        {
            _sprite.SetSprite(sId);
            _sprite.gameObject.SetActive(true);

            _man.gameObject.SetActive(showMan);
        }
        else
        {
            _sprite.gameObject.SetActive(false);
            _man.gameObject.SetActive(false);
        }
    }
}
