// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) and UnityEngine.Events.UnityAction; scenes are built by the player's scene table (EngineHost.RegisterScene).
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene { }

	public class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>Loads at the start of the next frame, before its Start and Update messages (a call from the host between frames counts as this frame); Single destroys the roots not kept by DontDestroyOnLoad, Additive keeps them.</summary>
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineHost.RequestScene(sceneName, mode, false, 0); }

		/// <summary>Loads (Single) after EngineHost.AsyncLoadFrames frames.</summary>
		public static void LoadSceneAsync(string sceneName)
		{
			EngineHost.RequestScene(sceneName, LoadSceneMode.Single, false, EngineHost.AsyncLoadFrames);
		}

		/// <summary>Unloads the next frame; nothing, as in Unity, when the scene isn't loaded or is the only one.</summary>
		public static void UnloadSceneAsync(string sceneName)
		{
			if (EngineHost.IsLoaded(sceneName) && EngineHost.LoadedScenes.Count > 1) EngineHost.RequestScene(sceneName, LoadSceneMode.Single, true, 1);
		}

		internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
		{
			if (sceneLoaded == null) return;
			try { sceneLoaded(scene, mode); }
			catch (System.Exception e) { Debug.LogException(e); }
		}

		internal static void ClearHandlers() { sceneLoaded = null; }
	}
}
