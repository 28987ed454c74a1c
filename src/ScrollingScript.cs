/*
 * Scrolls the object away from its start position by speed times deltaTime per frame. Once the
 * position passes its threshold, the offset is pulled back by panel count times panel size, which
 * is 2*640 = 1280 on x.
 */
using UnityEngine;

public class ScrollingScript : MonoBehaviour 
{
	private float xValue = 0;
	private float yValue = 0;
	public float xSpeed = 20;
	public float ySpeed = 20;
	public float xSize = 640;
	public float ySize = 320;
	private Vector3 originalLoc = new Vector3(0,0,0);
	public float numXPanels = 2;
	public float numYPanels = 2;
	void Start () 
	{
		originalLoc = this.transform.localPosition;
	}
	
	void Update () 
	{
	
		xValue += xSpeed*Time.deltaTime;
		yValue += ySpeed*Time.deltaTime;
		if( this.transform.localPosition.x >= xSize)
		{
			xValue = xValue - (numXPanels*xSize);
		}
		if( this.transform.localPosition.y >= ySize*1.5f)
		{
			yValue = yValue - (numYPanels*ySize);
		}
	
	
		this.transform.localPosition = new Vector3(xValue, yValue, 0) + originalLoc;
	}
	
	
	void OnEnable() 
	{
		// The scroll uses scaled deltaTime, so enabling the object resets the time scale to 1.
		Time.timeScale = 1f;
	}


}
