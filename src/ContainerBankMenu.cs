/*
 * Sets up a bank window with a done button and two arrow pairs, one around a count label and one
 * around a time label, each wired to its own click handler in _OnAwake. _UpdateLabelText is the
 * only method here that writes to a label, and it writes to the count label only.
 */
using UnityEngine;

public class ContainerBankMenu : BaseWindow {
    private UIButton _doneButton;

    private Transform _infoTransform;
    private UIButton _lessButton;
    private UIButton _moreButton;
    private UILabel _labelCount;

    private Transform _infoTimeTransform;
    private UIButton _lessTimeButton;
    private UIButton _moreTimeButton;
    private UILabel _labelTime;

    public override void _OnAwake()
    {
        _doneButton = transform.Find("DoneButton").GetComponent<UIButton>();
        EventDelegate.Add(_doneButton.onClick, _OnDoneClick);

        // Each arrow pair and its label are looked up under their own parent, so both groups can
        // use the same child names.
        _infoTransform = transform.Find("Info");
        _lessButton = _infoTransform.Find("LessArrow").GetComponent<UIButton>();
        EventDelegate.Add(_lessButton.onClick, _OnLessClick);
        _moreButton = _infoTransform.Find("MoreArrow").GetComponent<UIButton>();
        EventDelegate.Add(_moreButton.onClick, _OnMoreClick);
        _labelCount = _infoTransform.Find("Count/Label").GetComponent<UILabel>();

        _infoTimeTransform = transform.Find("InfoTime");
        _lessTimeButton = _infoTimeTransform.Find("LessArrow").GetComponent<UIButton>();
        EventDelegate.Add(_lessTimeButton.onClick, _OnLessTimeClick);
        _moreTimeButton = _infoTimeTransform.Find("MoreArrow").GetComponent<UIButton>();
        EventDelegate.Add(_moreTimeButton.onClick, _OnMoreTimeClick);
        _labelTime = _infoTimeTransform.Find("Count/Label").GetComponent<UILabel>();
    }

    private void _UpdateLabelText(int n)
    {
        // The count is shown with group separators, for example 12345 as 12,345 in an English
        // locale.
        _labelCount.text = string.Format("{0:n0}", n);
    }

    private void _OnLessClick()
    {
    }

    private void _OnMoreClick()
    {
    }

    private void _OnDoneClick()
    {
    }

    private void _OnLessTimeClick()
    {
    }

    private void _OnMoreTimeClick()
    {
    }

    public override void _OnClose()
    {
        base._OnClose();
    }
}
