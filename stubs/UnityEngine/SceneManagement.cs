// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) and UnityEngine.Events.UnityAction; scenes are built by the player's scene table (EngineHost.RegisterScene).
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene { }

	public class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>Loads at the start of the next frame, before its Start and Update messages (a call from the host between frames counts as this frame); Single destroys the roots not kept by DontDestroyOnLoad.</summary>
		public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName, 0); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }

		/// <summary>Loads (Single) after EngineHost.AsyncLoadFrames frames.</summary>
		public static void LoadSceneAsync(string sceneName)
		{
			EngineHost.RequestScene(sceneName, EngineHost.AsyncLoadFrames);
		}

		/// <summary>
		/// Unity unloads no scene that isn't loaded or is the only one loaded, and scenes load here only one at a time (Single),
		/// so nothing is unloaded.
		/// </summary>
		public static void UnloadSceneAsync(string sceneName)
		{
		}

		internal static void RaiseLoaded()
		{
			if (sceneLoaded == null) return;
			try { sceneLoaded(new Scene(), LoadSceneMode.Single); }
			catch (System.Exception e) { Debug.LogException(e); }
		}

		internal static void ClearHandlers() { sceneLoaded = null; }
	}
}
