/*
 * Works as the simple message window but plays the idea sound effect after each open.
 */
using UnityEngine;

public class ContainerMessageOverlay : ContainerSimpleMessage
{
    public override void _OnAwake()
    {
        base._OnAwake();
    }

    public override void _OnOpen()
    {
        base._OnOpen();
        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.IDEA, 0);
    }

    public override void _OnClose()
    {
        base._OnClose();
    }
}
