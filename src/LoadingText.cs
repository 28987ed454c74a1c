/*
 * Starts loading the Main scene asynchronously and meanwhile cycles a LOADING label through one,
 * two and three trailing dots every 0.75 seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingText : MonoBehaviour
{
	tk2dTextMesh _text;

	string baseText = "LOADING";

	float fDelta;

	void Awake()
	{
		_text = GetComponent<tk2dTextMesh>();
		// Time.deltaTime is scaled by the time scale, so a time scale left at zero would freeze
		// the dot animation.
		Time.timeScale = 1.0f;
	}

	void Start()
	{
		SceneManager.LoadSceneAsync("Main");
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
	{

	}

	void Update()
	{
		fDelta += Time.deltaTime;

		// For example, at fDelta 0.3 the label shows two dots; once fDelta passes 0.75 it resets
		// to zero and the text stays unchanged for that frame.
		if (fDelta > 0.75f)
		{
			fDelta = 0.0f;
		}
		else if (fDelta <= 0.75f && fDelta >= 0.5f)
		{
			_text.text = baseText + "...";
		}
		else if (fDelta <= 0.5f && fDelta >= 0.25f)
		{
			_text.text = baseText + "..";
		}
		else if (fDelta <= 0.25f)
		{
			_text.text = baseText + ".";
		}
	}
}
