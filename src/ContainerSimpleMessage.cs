/*
 * A basic message window with a text label and optional callbacks that run when it is closed or
 * backed out of. Opening plays a short pop: a 0.1 s scale up to 1.1, whose finish handler scales
 * the window back to 1.
 */
using UnityEngine;

public class ContainerSimpleMessage : BaseWindow
{
	
	protected UILabel _label;
	protected UISprite _spriteBg;
	protected UISprite _darken;
	
	protected VoidCallback _closeCallback;
	
	protected VoidCallback _backPressedCallback;

	public override void _OnAwake ()
	{
		base._OnAwake();
		
		_label 		= this.transform.Find("Label").GetComponent<UILabel>();
		_spriteBg	= this.transform.Find ("Accents").GetComponent<UISprite>();
	}
	
	public virtual void SetMessage(string s)
	{
		_label.text = s;
	}
	
	/// <summary>
	/// _backButton belongs to BaseWindow; this overload also shows or hides it.
	/// </summary>
	public void SetMessage(string s, bool showBack)
	{
		_label.text			= s;
		_backButton.gameObject.SetActive(showBack);
	}
	
	public void SetCloseCallback(VoidCallback cb)
	{
		_closeCallback			= cb;
	}

	public void SetBackCallback(VoidCallback cb)
	{
		_backPressedCallback = cb;
	}

	public override void _OnOpen ()
	{
		base._OnOpen ();
		
		TweenScale tween 	= TweenScale.Begin(this.gameObject, 0.1f, new Vector3(1.1f, 1.1f, 1.1f));
		EventDelegate.Add(tween.onFinished, _OnFinishTween);
	}
	
	protected void _OnFinishTween()
	{
		TweenScale.Begin(this.gameObject, 0.1f, Vector3.one);
	}
	
	public override void _OnBack ()
	{
		// The callback runs before the base handling.
		if (_backPressedCallback != null)
		{
			_backPressedCallback();
		}
		
		// Unity's null check on a destroyed object skips the base call if the callback destroyed
		// this window.
		if (this.gameObject != null)
		{
			base._OnBack();
		}
	}
	
	public override void _OnClose()
	{
		if (_closeCallback != null)
		{
			_closeCallback();
		}
		
		if (this.gameObject != null)
		{
			base._OnClose();
		}
	}

}
