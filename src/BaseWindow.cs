using UnityEngine;

/// <summary>
/// Base of every NGUI window. Awake wires the window's BackButton child to _OnBack and then runs
/// _OnAwake; Start runs _OnStart, which hides the window: windows sit awake in the scene and stay
/// hidden until opened, save those whose _OnStart leaves the base out (the start menu, the
/// reveal popups). Opening shows the window and closing hides it; GuiGlobals keeps the windows it
/// shows on its stack, and a window that is closed leaves that stack.
/// </summary>
public class BaseWindow : MonoBehaviour
{
	/// <summary>
	/// The BackButton child, set before _OnAwake runs so that overrides which skip
	/// base._OnAwake can still use it.
	/// </summary>
	protected UIButton _backButton;

	/// <summary>
	/// Set by Open: a window opened before its Start (a pane opened as its parent first shows) stays shown.
	/// </summary>
	private bool _opened;

	#region Unity messages
	void Awake()
	{
		Transform back = transform.Find("BackButton");
		if (back != null)
		{
			_backButton = back.GetComponent<UIButton>();
			EventDelegate.Add(_backButton.onClick, _OnBack);
		}
		_OnAwake();
	}

	void Start()
	{
		_OnStart();
	}
	#endregion

	#region open and close
	/// <summary>
	/// Shows the window first, so _OnOpen overrides find it awake.
	/// </summary>
	public void Open()
	{
		_opened = true;
		gameObject.SetActive(true);
		_OnOpen();
	}

	/// <summary>
	/// A window on GuiGlobals' stack is taken off it there, and the stack closes it; any other
	/// window runs _OnClose here. Either way _OnClose runs once. Fits both EventDelegate.Callback
	/// and VoidCallback.
	/// </summary>
	public void Close()
	{
		if (!GuiGlobals.Instance.RemoveFromStack(this))
		{
			_OnClose();
		}
	}
	#endregion

	#region hooks
	public virtual void _OnAwake()
	{
	}

	/// <summary>
	/// Hides the window, without the close hooks, unless it was opened before its Start.
	/// </summary>
	public virtual void _OnStart()
	{
		if (!_opened)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the window; overrides that fill it first call this last.
	/// </summary>
	public virtual void _OnOpen()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the window.
	/// </summary>
	public virtual void _OnClose()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The back button's handler: closes the window.
	/// </summary>
	public virtual void _OnBack()
	{
		Close();
	}
	#endregion
}
