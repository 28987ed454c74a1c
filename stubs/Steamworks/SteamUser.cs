// Stands in for Steamworks.NET's SteamUser, SteamFriends and SteamUtils: one fixed account and app while the stand-in runs.
namespace Steamworks
{
	public static class SteamUser
	{
		/// <summary>
		/// The account's id; its low 32 bits (12480042) are what the game keeps as an int, and 12480042 % 312 = 42 is the save
		/// encoding's key. The nil id (0) when Steam is not running.
		/// </summary>
		public static CSteamID GetSteamID() { return new CSteamID(SteamAPI.IsRunning ? 76561197972745770UL : 0UL); }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return SteamAPI.IsRunning ? "Player" : ""; }
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() { return new AppId_t(SteamAPI.IsRunning ? 480u : 0u); }
	}
}
