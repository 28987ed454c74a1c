/*
 * Quantity input window whose label resets to "1" on open. On back, the label is parsed as an int
 * after one "%" sign is removed and the text trimmed, so "25 %" gives 25. Text that cannot be
 * parsed is logged and 1 is passed instead, along with the source id, to the callback.
 */
using UnityEngine;

public class SimpleInputWindow : BaseWindow 
{
	private CustomCallbackStringInt _backCallback;
	private UILabel _label;
	private string _id;

	public override void _OnAwake()
	{
		_label = transform.Find("Label").GetComponent<UILabel>();
		base._OnAwake();
	}

	#region BaseWindow
	public override void _OnOpen()
	{
		_label.text = "1"; // the default value
		base._OnOpen();
	}

	#endregion

	#region Public
	public void SetInputValue(string strInput)
	{
		_label.text = strInput;
	}

	public void SetSource(string id)
	{
		_id = id;
	}

	public string GetSource()
	{
		return _id;
	}

	public void SetBackCallback(CustomCallbackStringInt newCB)	{ _backCallback = newCB; }
	public override void _OnBack()
	{		
		int intValue = 1;
		try
		{
			string text = _label.text;
			if(text.Contains("%"))
			{
				int idx = text.IndexOf('%');
				text = text.Remove(idx, 1);
				text = text.Trim();
			}
			intValue = int.Parse(text);
		}
		catch(System.Exception e)
		{
			HelperGlobals.Instance.SendMessage("Cannot parse quantity fron BulkBinInventory: " + e.Message, Constants.DebugType.Error);
		}
		
		if(_backCallback != null)
			_backCallback(_id, intValue);
		
		base._OnBack();
	}
	#endregion
	
	private void OnDisable()
	{
		// The id is cleared so a later open does not reuse the previous source.
		_id = null;
	}
}
