// Stands in for Steamworks.NET's SteamAPI. Steam (a store and sign-in service) is not running here, so Init() answers false;
// only a test may switch the stand-in on, with SteamAPI.SetRunningForTests (for tests only), and then the Steam calls do their
// work in memory and in a folder, and RunCallbacks delivers their callbacks and call results.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		static bool s_running;
		static ulong s_lastCall;
		static readonly Queue<Action> s_pending = new Queue<Action>();

		/// <summary>The Callback and CallResult objects made since the stand-in was last switched.</summary>
		internal static readonly List<object> Handlers = new List<object>();

		/// <summary>Where remote storage keeps its files while the stand-in runs.</summary>
		internal static string RemoteStorageFolder { get; private set; }

		internal static bool IsRunning { get { return s_running; } }

		/// <summary>
		/// For tests only: switches the stand-in on (or off) with fresh state: no achievements, handlers or pending callbacks, remote
		/// storage in the given folder. Call it before the game first reads SteamManager.Initialized.
		/// </summary>
		public static void SetRunningForTests(bool running, string remoteStorageFolder)
		{
			s_running = running;
			RemoteStorageFolder = remoteStorageFolder;
			s_pending.Clear();
			Handlers.Clear();
			SteamUserStats.Reset();
			SteamRemoteStorage.Reset();
		}

		/// <summary>False: Steam is not running (true only after a test's SetRunningForTests(true, …)).</summary>
		public static bool Init() { return s_running; }

		/// <summary>Delivers the callbacks and call results posted since the last run.</summary>
		public static void RunCallbacks()
		{
			int count = s_pending.Count;
			for (int i = 0; i < count && s_pending.Count > 0; i++)
				s_pending.Dequeue()();
		}

		/// <summary>A new call handle (never 0, the invalid handle).</summary>
		internal static SteamAPICall_t NextCall() { return new SteamAPICall_t(++s_lastCall); }

		/// <summary>Posts a callback to every Callback&lt;T&gt; registered when it is delivered.</summary>
		internal static void Post<T>(T data) { s_pending.Enqueue(() => Callback<T>.Dispatch(data)); }

		/// <summary>Posts the result of a call to the CallResult&lt;T&gt; bound to its handle when it is delivered.</summary>
		internal static void Complete<T>(SteamAPICall_t call, T data) { s_pending.Enqueue(() => CallResult<T>.Dispatch(call, data)); }
	}
}
