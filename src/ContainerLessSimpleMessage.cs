/*
 * Message window with a title and a sprite that pauses the shop while open, and unpauses it when
 * closed or dismissed with Escape.
 */
using UnityEngine;

public class ContainerLessSimpleMessage : ContainerSimpleMessage
{
    protected UILabel _title;
    protected UISprite _sprite;

    public override void _OnAwake()
    {
        base._OnAwake();

        _title = transform.Find("Title").GetComponent<UILabel>();
        _sprite = transform.Find("Sprite").GetComponent<UISprite>();
    }

    public void SetTitle(string s)
    {
        _title.text = s;
    }

    /// <summary>
    /// GetKey reports a held key, so this runs on every frame Escape is down while the world is
    /// started and no build overlap, right-click container or wave popup is open.
    /// </summary>
    private void Update()
    {
        if (Input.GetKey(KeyCode.Escape) && GuiGlobals.Instance.IsWorldStarted() &&
            !GuiGlobals.Instance.IsBuildOverlapOpen() && !GuiGlobals.Instance.IsRightClickContainerOpen() &&
            !GuiGlobals.Instance.IsPopupWaveActive())
        {
            _OnBack();
            GuiGlobals.Instance.UnpauseShop();
        }
    }

    public void SetSprite(string s)
    {
        _sprite.spriteName = s;
        // Resizes the sprite to its atlas size after the name change.
        _sprite.MakePixelPerfect();
    }

    public override void _OnOpen()
    {
        base._OnOpen();
        GuiGlobals.Instance.PauseShop();
    }

    public override void _OnClose()
    {
        GuiGlobals.Instance.UnpauseShop();
        base._OnClose();
    }
}
