using UnityEngine;
using System.Collections;

/// <summary>
/// Character roulette popup. While it runs, time is slowed and the face sprite is swapped every
/// physics step.
/// </summary>
public class PopupWave : BaseWindow 
{
	private GenericCallback<string> _callback;
	private UISprite _graphic;
	private string _id;

	private bool _hasStarted = false;
	
	private float newTimeScale;

	#region Mono
	void FixedUpdate()
	{
		if(!_hasStarted)
			return;
		
		_UpdateTimeScale();

		// These ids are skipped because they are not shown as faces, and the previous face (and
		// its id, the wave's) stays on screen.
		string id = DataGlobals.Instance.GetRandomCharacterId();

		if(id == "noble00" || id == "noble01" || id == "crier00" || id == "pollster00" || id == "plebian00" || id == "plebian01" || id == "king00" || id == "queen00")
			return;
		_id = id;
		_graphic.spriteName = DataGlobals.Instance.GetCharacterDataById(_id).face_sprite;
	}
	#endregion
	
	void _UpdateTimeScale()
	{
		// This runs every FixedUpdate; the steps are divided only when the slowed scale is set, as
		// _ResetTimeScale multiplies them back once.
		if(Time.timeScale == newTimeScale)
			return;
		Time.timeScale = newTimeScale;
		Time.fixedDeltaTime /= PlayerGlobals.Instance.GetSlotSlowdownRate();
		Time.maximumDeltaTime /= PlayerGlobals.Instance.GetSlotSlowdownRate();
	}
	
	void _ResetTimeScale()
	{
		// The time scale is only restored if nothing else has changed it since the roulette set
		// it.
		if(Time.timeScale == newTimeScale)
		{
			Time.timeScale = 1f;
			Time.fixedDeltaTime *= PlayerGlobals.Instance.GetSlotSlowdownRate();
			Time.maximumDeltaTime *= PlayerGlobals.Instance.GetSlotSlowdownRate();
		}
	}
	
	#region Public
	public void SetBackCallback(GenericCallback<string> cb){ _callback = cb; }
	public override void _OnAwake()
	{
		_graphic = transform.Find("Face/Sprite").GetComponent<UISprite>();
	}
	
	public bool IsActive(){ return _hasStarted;}
	public override void _OnOpen()
	{
		_hasStarted = true;
		
		// enabled back button (to skip)
		_backButton.isEnabled = true;
		
		base._OnOpen();
	}
	
	IEnumerator _DelayCloseAndCallback()
	{
		// The id is copied because the callback fires 1.5 s later and the id field could change in
		// between.
		string saveId = _id;

		yield return new WaitForSeconds(1.5f);
		_callback(saveId);
		yield return new WaitForSeconds(0.5f);
		GuiGlobals.Instance.CloseAllWindows();
		GuiGlobals.Instance.UnpauseShop();
	}
	
	public override void _OnBack()
	{
		_ResetTimeScale();
		
		_hasStarted = false;

		if(_callback != null)
		{
			StartCoroutine("_DelayCloseAndCallback");
		}
		else	
		{
			GuiGlobals.Instance.CloseAllWindows();
			GuiGlobals.Instance.UnpauseShop();
		}
	}
	#endregion
	
	void OnEnable()
	{
		// Slowed scale is taken from the scale current when the popup is enabled, e.g. 1 with a
		// rate of 4 gives 0.25.
		newTimeScale = Time.timeScale/PlayerGlobals.Instance.GetSlotSlowdownRate();
	}
	
	void OnDisable()
	{
		GuiGlobals.Instance.UnpauseShop();
		_hasStarted = false;
	}
}
