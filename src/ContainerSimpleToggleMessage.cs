/*
 * A message with a group of toggles that records the player's answer. SetOptions fills the
 * captions of the first two toggles and the choice strings they stand for. On Back, the first of
 * those two that is on adds its choice to the player and sets the answer number. On close, the id
 * and answer go to the close callback, and then every field is reset for the next showing.
 */
using UnityEngine;

public class ContainerSimpleToggleMessage : ContainerLessSimpleMessage
{
	private CustomCallbackStringInt _closeToggleCallback;
	
	private Transform _group;
	private UIToggle _toggle1;
	private UIToggle _toggle2;
	private UIToggle _toggle3;
	
	private UILabel _toggle1Text;
	private UILabel _toggle2Text;
	private string _toggle1Result;
	
	
	private string _toggle2Result;
	private string _id;
	
	/// <summary>
	/// 1 or 2 for the picked toggle and 0 after a reset.
	/// </summary>
	private int _nAns;
	
	public override void _OnAwake()
	{
		_group 			= this.transform.Find("Group");
		_toggle1		= _group.Find("Toggle1").GetComponent<UIToggle>();
		_toggle2		= _group.Find("Toggle2").GetComponent<UIToggle>();
		_toggle3		= _group.Find("Toggle3").GetComponent<UIToggle>();
		_toggle1Text	= _toggle1.transform.Find("Label").GetComponent<UILabel>();
		_toggle2Text	= _toggle2.transform.Find("Label").GetComponent<UILabel>();
		
		base._OnAwake();
	}
	
	private void _OnChangeToggle()
	{
	}
	
	public void SetOptions(string id, string o1, string o2, string o1r, string o2r)
	{
		_id 					= id;
		_toggle1Text.text		= o1;
		_toggle2Text.text		= o2;
		_toggle1Result			= o1r;
		_toggle2Result			= o2r;
	}

	public override void _OnBack()
	{
		// Toggle1 takes priority if both are on; when only Toggle3 or no toggle is on, no choice
		// is added and _nAns is not set here.
		if (_toggle1.value)
		{
			HelperGlobals.Instance.SendMessage(_toggle1.transform.Find("Label").GetComponent<UILabel>().text, Constants.DebugType.Message);	
			PlayerGlobals.Instance.AddChoice(_toggle1Result);
			_nAns	= 1;
		}
		else if (_toggle2.value)
		{
			HelperGlobals.Instance.SendMessage(_toggle2.transform.Find("Label").GetComponent<UILabel>().text, Constants.DebugType.Message);
			PlayerGlobals.Instance.AddChoice(_toggle2Result);
			_nAns	= 2;
		}
		
		base._OnBack ();
	}
	
	public void SetCloseToggleCallback(CustomCallbackStringInt cb)
	{
		_closeToggleCallback			= cb;
	}
	
	public override void _OnClose ()
	{
		if (_closeToggleCallback != null)
		{
			// The callback runs before the reset below, so it receives this showing's id and
			// answer.
			_closeToggleCallback(_id, _nAns);
		}
		
		
		_id 					= null;
		_nAns					= 0;
		
		_toggle1Text.text		= string.Empty;
		_toggle2Text.text		= string.Empty;
		_toggle1Result			= null;
		_toggle2Result			= null;
		
		base._OnClose();
	}
}
