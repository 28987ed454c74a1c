// Stands in for Steamworks.NET's sample SteamManager script (global namespace): it starts Steam and pumps its callbacks each frame.
using Steamworks;
using UnityEngine;

/// <summary>
/// Made on first use, kept across scenes. Initialized is what SteamAPI.Init() answered when it was made: false, since Steam is
/// not running here, unless a test switched the stand-in on before.
/// </summary>
public class SteamManager : MonoBehaviour
{
	static SteamManager s_instance;
	bool m_bInitialized;

	static SteamManager Instance
	{
		get
		{
			if (s_instance == null)
				new GameObject("SteamManager").AddComponent<SteamManager>();
			return s_instance;
		}
	}

	public static bool Initialized { get { return Instance.m_bInitialized; } }

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
		m_bInitialized = SteamAPI.Init();
	}

	void Update()
	{
		if (m_bInitialized) SteamAPI.RunCallbacks();
	}
}
