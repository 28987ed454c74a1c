/*
 * Pulses a slider's alpha between 0 and 1 along a fast sine, wrapping its timer at 6.28.
 */
using UnityEngine;

public class HealthLostOscilate : MonoBehaviour {

	public UISlider m_Slider;

	public float m_timer = 0;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		m_timer += Time.deltaTime;
		
		if (m_timer >= 6.28f)
		{
			m_timer-=6.28f;
		}
		
		m_Slider.alpha = 0.5f+0.5f*Mathf.Sin(m_timer*20);
		
	}
}
