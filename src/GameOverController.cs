/*
 * On start, plays the game-over sound once through the assigned effect source, unless the global
 * sound setting is off.
 */
using UnityEngine;

public class GameOverController : MonoBehaviour
{
	//camera
	tk2dCamera _camera;
	
	//audio components
	public AudioSource efxSource;

	public GameOverController()
	{
	}

	private void Awake()
	{
	}

	void Start ()
	{
		if(!GuiGlobals.Instance.IsSoundOn())
			return;

		AudioClip bCrit = Resources.Load("Sounds/gameover") as AudioClip;

		//play it
		efxSource.PlayOneShot(bCrit);
	}
}
