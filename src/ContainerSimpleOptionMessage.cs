/*
 * Adds an OK button to the simple message. OK runs its callback and then closes the window. Back
 * runs the No callback when one is set, and the base back handling otherwise. Button captions
 * revert to "OK" and "Cancel" whenever the object is disabled, so custom titles last for one
 * showing.
 */
using UnityEngine;

public class ContainerSimpleOptionMessage : ContainerSimpleMessage
{

	/// <summary>
	/// Separate from the base _backPressedCallback, which this class's _OnBack never reaches while
	/// a No callback is set.
	/// </summary>
	protected VoidCallback _backCallback;
	
	protected VoidCallback _okCallback;
	protected UIButton _okButton;

	public override void _OnAwake ()
	{
		_okButton	= this.transform.Find ("OkButton").GetComponent<UIButton>();
		EventDelegate.Add(_okButton.onClick, _OnOk);
		
		
		base._OnAwake ();
	}
	
	public void SetOkCallback(VoidCallback cb)
	{
		_okCallback					= cb;
	}
	
	public void SetNoCallback(VoidCallback cb)
	{
		_backCallback				= cb;
	}
	
	protected void _OnOk()
	{
		if (_okCallback != null)
			_okCallback();
		Close ();
	}

	public void SetTitles(string t1, string t2)
	{
		_okButton.transform.Find("Label").GetComponent<UILabel>().text = t1;
		_backButton.transform.Find("Label").GetComponent<UILabel>().text = t2;
	}
	
	public override void _OnBack()
	{
		if (_backCallback != null)
		{
			_backCallback();
		}
		else
		{
			base._OnBack();
		}
	}
	
	public virtual void OnDisable()
	{
		SetTitles("OK", "Cancel");
	}
}
