/*
 * Forwards tooltip requests to a single ButtonTooltip child. Awake sets that child up with empty
 * begin and complete callbacks and a 0.25 value. Start force-hides it, so no tooltip is visible
 * when the scene starts.
 */
using UnityEngine;
using System.Collections.Generic;

class ContainerTooltip : MonoBehaviour
{

	public GameObject TooltipItem;
	private ButtonTooltip _tooltip;

	private Transform _transform;

	private List<ButtonTooltip> _listTooltips;

	void Awake()
	{
		_transform 			= base.transform.Find("Tooltips");
		_tooltip	 		= base.transform.Find ("TooltipItem").GetComponent<ButtonTooltip> ();
		_tooltip.InitTooltip (_OnBegin, _OnComplete, 0.25f);
		_listTooltips		= new List<ButtonTooltip>();
	}
	
	
	void Start ()
	{
		_tooltip.ForceHide();
	}


	void Update ()
	{
	
	}
	
	private void _OnBegin()
	{
	}
	
	private void _OnComplete()
	{
	}
	
	
	public void GenerateTooltip ()
	{
	}
	
	public void ShowTooltip(string msg, Vector3 worldLoc)
	{
		
		// Shows msg at worldLoc, passing the same 0.25 used at setup.
		_tooltip.ShowTooltip(msg, worldLoc, 0.25f);
	}
	
	public void HideTooltip()
	{
		_tooltip.HideTooltip();
	}
	
	public void ForceHide()
	{
		_tooltip.ForceHide();
	}
}
