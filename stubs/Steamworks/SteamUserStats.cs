// Stands in for Steamworks.NET's SteamUserStats: achievements kept in memory while the stand-in runs; the stats' callbacks are posted.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		static readonly HashSet<string> s_achieved = new HashSet<string>();
		static readonly List<string> s_unstored = new List<string>();

		internal static void Reset()
		{
			s_achieved.Clear();
			s_unstored.Clear();
		}

		static ulong GameId { get { return (ulong)new CGameID(SteamUtils.GetAppID()); } }

		/// <summary>Posts UserStatsReceived_t; false when Steam is not running.</summary>
		public static bool RequestCurrentStats()
		{
			if (!SteamAPI.IsRunning) return false;
			UserStatsReceived_t received = new UserStatsReceived_t();
			received.m_nGameID = GameId;
			received.m_eResult = EResult.k_EResultOK;
			SteamAPI.Post(received);
			return true;
		}

		/// <summary>Every name counts as registered: pbAchieved tells whether it was set. False when Steam is not running.</summary>
		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = SteamAPI.IsRunning && s_achieved.Contains(pchName);
			return SteamAPI.IsRunning;
		}

		/// <summary>The stand-in holds no display strings: always empty.</summary>
		public static string GetAchievementDisplayAttribute(string pchName, string pchKey) { return ""; }

		public static bool SetAchievement(string pchName)
		{
			if (!SteamAPI.IsRunning) return false;
			if (s_achieved.Add(pchName)) s_unstored.Add(pchName);
			return true;
		}

		/// <summary>Posts UserStatsStored_t, and UserAchievementStored_t for each achievement set since the last store.</summary>
		public static bool StoreStats()
		{
			if (!SteamAPI.IsRunning) return false;
			UserStatsStored_t stored = new UserStatsStored_t();
			stored.m_nGameID = GameId;
			stored.m_eResult = EResult.k_EResultOK;
			SteamAPI.Post(stored);
			foreach (string name in s_unstored)
			{
				UserAchievementStored_t achievement = new UserAchievementStored_t();
				achievement.m_nGameID = GameId;
				achievement.m_rgchAchievementName = name;
				SteamAPI.Post(achievement);
			}
			s_unstored.Clear();
			return true;
		}
	}
}
