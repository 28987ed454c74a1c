/*
 * Message window that, on back, passes its label text plus the item id and source from
 * SetItemAndSource to the callback. Disabling clears both, so they must be set again before each
 * use.
 */
using UnityEngine;

public class SimpleWindow : BaseWindow 
{
	private GenericCallbackTriple<string> _backCallback;
	private UILabel _label;
	private string _id;
	private string _source;

	public override void _OnAwake()
	{
		_label = transform.Find("Label").GetComponent<UILabel>();
		base._OnAwake();
	}

	#region Public
	public void SetItemAndSource(string id, string source)
	{
		_id = id;
		_source = source;
	}
	
	public void SetBackCallback(GenericCallbackTriple<string> newCB){ _backCallback = newCB; }
	public override void _OnBack()
	{		
		if(_backCallback != null)
			_backCallback(_label.text, _id, _source);
		
		base._OnBack();
	}
	#endregion
	
	private void OnDisable()
	{
		_id = null;
		_source = null;
	}
}
