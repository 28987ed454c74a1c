/*
 * On start, raises background loading priority to high and begins loading the "Main" scene
 * asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneDebugController : MonoBehaviour
{
	private void Awake()
	{
	}

	private void Start()
	{
		Application.backgroundLoadingPriority = ThreadPriority.High;

		SceneManager.LoadSceneAsync("Main");
	}

	private void Update()
	{
	}
}
