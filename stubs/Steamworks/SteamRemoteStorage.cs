// Stands in for Steamworks.NET's SteamRemoteStorage: the cloud files live in the folder a test gave SteamAPI.SetRunningForTests.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		/// <summary>The bytes of each read whose result has not been taken yet.</summary>
		static readonly Dictionary<ulong, byte[]> s_reads = new Dictionary<ulong, byte[]>();

		internal static void Reset() { s_reads.Clear(); }

		static string PathOf(string name) { return Path.Combine(SteamAPI.RemoteStorageFolder, name); }

		/// <summary>The cloud is on whenever Steam runs.</summary>
		public static bool IsCloudEnabledForAccount() { return SteamAPI.IsRunning; }

		/// <summary>Writes the first cubData bytes (at most the array's length); the invalid handle when Steam is not running.</summary>
		public static SteamAPICall_t FileWriteAsync(string pchFile, byte[] pvData, uint cubData)
		{
			if (!SteamAPI.IsRunning) return new SteamAPICall_t(0);
			Directory.CreateDirectory(SteamAPI.RemoteStorageFolder);
			using (FileStream file = File.Create(PathOf(pchFile)))
				file.Write(pvData, 0, (int)Math.Min(cubData, (uint)pvData.Length));
			SteamAPICall_t call = SteamAPI.NextCall();
			RemoteStorageFileWriteAsyncComplete_t result = new RemoteStorageFileWriteAsyncComplete_t();
			result.m_eResult = EResult.k_EResultOK;
			SteamAPI.Complete(call, result);
			return call;
		}

		/// <summary>Reads up to cubToRead bytes from nOffset; the invalid handle (no result follows) when Steam is not running or there is no such file.</summary>
		public static SteamAPICall_t FileReadAsync(string pchFile, uint nOffset, uint cubToRead)
		{
			if (!SteamAPI.IsRunning || !File.Exists(PathOf(pchFile))) return new SteamAPICall_t(0);
			byte[] all = File.ReadAllBytes(PathOf(pchFile));
			if (nOffset > all.Length) return new SteamAPICall_t(0);
			byte[] read = new byte[Math.Min(cubToRead, (uint)all.Length - nOffset)];
			Array.Copy(all, nOffset, read, 0, read.Length);

			SteamAPICall_t call = SteamAPI.NextCall();
			s_reads[call.m_SteamAPICall] = read;
			RemoteStorageFileReadAsyncComplete_t result = new RemoteStorageFileReadAsyncComplete_t();
			result.m_hFileReadAsync = call;
			result.m_eResult = EResult.k_EResultOK;
			result.m_nOffset = nOffset;
			result.m_cubRead = (uint)read.Length;
			SteamAPI.Complete(call, result);
			return call;
		}

		/// <summary>Copies the read's bytes (at most cubToRead) to the start of pvBuffer; false for a handle with no read waiting.</summary>
		public static bool FileReadAsyncComplete(SteamAPICall_t hReadCall, byte[] pvBuffer, uint cubToRead)
		{
			byte[] read;
			if (!s_reads.TryGetValue(hReadCall.m_SteamAPICall, out read)) return false;
			s_reads.Remove(hReadCall.m_SteamAPICall);
			Array.Copy(read, pvBuffer, Math.Min(Math.Min(cubToRead, (uint)read.Length), (uint)pvBuffer.Length));
			return true;
		}
	}
}
