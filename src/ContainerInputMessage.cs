/*
 * Adds a name label to the simple message container and, on back, passes the label's text to a
 * stored callback before the base back handling.
 */
using UnityEngine;

public class ContainerInputMessage : ContainerSimpleMessage
{
    protected UILabel _name;

    protected GenericCallback<string> _returnCallback;

    public ContainerInputMessage()
        : base()
    {
    }

    public override void _OnAwake()
    {
        base._OnAwake();

        // Needs a child at Name/Label holding a UILabel; the name methods rely on this lookup.
        _name = this.transform.Find("Name/Label").GetComponent<UILabel>();
    }

    public string GetName()
    {
        return _name.text;
    }

    public void SetName(string msg)
    {
        _name.text = msg;
    }

    public void ResetName()
    {
        SetName(string.Empty);
    }

    public void SetReturnCallback(GenericCallback<string> cb)
    {
        _returnCallback = cb;
    }

    public override void _OnBack()
    {
        // With no callback set, back acts like the base container.
        if (_returnCallback != null)
        {
            _returnCallback(GetName());
        }

        base._OnBack();
    }
}
