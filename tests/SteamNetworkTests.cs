using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Steamworks;
using UnityEngine;
using Xunit;

public class SteamNetworkTests : IDisposable
{
	readonly TextWriter _stdout = Console.Out, _stderr = Console.Error;
	readonly StringWriter _log = new StringWriter(), _errors = new StringWriter();
	readonly string _cloud = Path.Combine(Path.GetTempPath(), "game-tests", "cloud-" + Guid.NewGuid().ToString("N"));

	/// <summary>The game's log (stdout) and its warnings and errors (stderr) are read by the tests.</summary>
	public SteamNetworkTests()
	{
		Console.SetOut(_log);
		Console.SetError(_errors);
	}

	public void Dispose()
	{
		Console.SetOut(_stdout);
		Console.SetError(_stderr);
		SteamAPI.SetRunningForTests(false, null);
	}

	/// <summary>Saves the game in the save screen's first free slot (slot 1) and returns the folder it looks in.</summary>
	static string SaveInSlotOne(string dir)
	{
		GuiGlobals.Instance.OpenSaveData();
		Harness.Frames(1);
		Harness.Click(Harness.Active<ContainerGameData>().transform.Find("Panel_DataButtons/Grid").GetChild(1));
		return Path.Combine(dir, "Data", "SaveData");
	}

	static string Xor(string text, int key) { return new string(text.Select(c => (char)(c ^ key)).ToArray()); }

	/// <summary>
	/// With Steam running (the test's own call), the start asks for the stats; achievements set by name and by UnlockId
	/// are set and stored, and Steam's callbacks report both; the save goes to the account's folder, encoded with its key,
	/// and its slot loads back from there.
	/// </summary>
	[Fact]
	public void WithSteamAchievementsAreSetAndStoredAndSavesGoToTheAccountsFolder()
	{
		SteamAPI.SetRunningForTests(true, _cloud);
		string dir = Harness.ToWorldMap();
		Assert.Contains("Received stats and achievements from Steam", _log.ToString());

		HelperGlobals.Instance.SetSteamAchievement("Expander");
		HelperGlobals.Instance.SetSteamAchievement(Constants.UnlockId.Upgrade_Table);
		Harness.Frames(1);
		foreach (string name in new[] { "EXPANDER", "UPGRADE_TABLE" })
		{
			bool achieved;
			Assert.True(SteamUserStats.GetAchievement(name, out achieved) && achieved);
			Assert.Contains("Achievement '" + name + "' unlocked!", _log.ToString());
		}
		Assert.Contains("StoreStats - success", _log.ToString());

		string folder = SaveInSlotOne(dir);
		Assert.False(File.Exists(Path.Combine(folder, "_SaveFile_1")));
		string saved = File.ReadAllText(Path.Combine(folder, "12480042", "_SaveFile_1"));
		Assert.DoesNotContain("Tester", saved);
		Assert.Contains("Tester", Xor(saved, 42));

		long gold = PlayerGlobals.Instance.GetGold();
		PlayerGlobals.Instance.AddGold(5);
		GuiGlobals.Instance.OpenLoadData();
		Harness.Click(Harness.Active<ContainerGameData>().transform.Find("Panel_DataButtons/Grid").GetChild(1));
		Assert.Equal(gold, PlayerGlobals.Instance.GetGold());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Without Steam achievements are not kept, the account id is 0 and the save stays plain in SaveData itself.
	/// </summary>
	[Fact]
	public void WithoutSteamAchievementsAreIgnoredAndSavesStayPlain()
	{
		string dir = Harness.ToWorldMap();
		HelperGlobals.Instance.SetSteamAchievement("EXPANDER");
		Harness.Frames(1);
		Assert.DoesNotContain("unlocked!", _log.ToString());
		Assert.Equal(0, HelperGlobals.Instance.GetSteamIdInt());

		string folder = SaveInSlotOne(dir);
		Assert.Contains("\"Tester\"", File.ReadAllText(Path.Combine(folder, "_SaveFile_1")));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Cloud saves: two files written (each write reported) and read back under their names, decoded with the account's
	/// key, whole and with their non-ASCII letters; a file that isn't in the cloud reads nothing.
	/// </summary>
	[Fact]
	public void CloudSavesGoToRemoteStorageAndComeBack()
	{
		SteamAPI.SetRunningForTests(true, _cloud);
		Harness.ToStartMenu();
		SteamController steam = Harness.Active<SteamController>();
		string[] saves = { "{\"name\":\"Zoë\",\"gold\":1500}", "{\"name\":\"Ann\",\"gold\":20}" };

		for (int i = 0; i < 2; i++)
		{
			steam.SaveToSteamCloud("cloud_" + (i + 1), HelperGlobals.Instance.SimpleEncryptDecrypt(saves[i]));
			Harness.Frames(1);
		}
		Assert.Equal(2, _log.ToString().Split("file saved successfully").Length - 1);
		Assert.Equal(new[] { "cloud_1", "cloud_2" }, Directory.GetFiles(_cloud).Select(Path.GetFileName).OrderBy(n => n));

		foreach (string file in new[] { "cloud_1", "no_such_file", "cloud_2" })
		{
			steam.LoadFromSteamCloud(file);
			Harness.Frames(1);
		}
		Assert.Equal(new[] { "cloud_1", "cloud_2" }, steam.GetSavedCloudFiles().Keys);
		Assert.Equal(saves, steam.GetSavedCloudFiles().Values);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>A small HTTP server on this machine: records each request and answers by path (404 for /missing).</summary>
	sealed class Server : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		public readonly List<string> Requests = new List<string>();
		public readonly string Url;

		public Server()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_listener.Prefixes.Add(Url + "/");
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = _listener.GetContext();
					string path = context.Request.Url.AbsolutePath;
					lock (Requests) Requests.Add(context.Request.HttpMethod + " " + path + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
					string reply = path == "/save" ? "{\"id\":\"save\",\"data\":\"slot-1 saved\"}"
						: path == "/value" ? "{\"id\":\"print_value\",\"value\":7}" : "{\"id\":\"" + path.Substring(1) + "\"}";
					context.Response.StatusCode = path == "/missing" ? 404 : 200;
					byte[] body = System.Text.Encoding.UTF8.GetBytes(reply);
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			}
			catch (HttpListenerException) { }
			catch (ObjectDisposedException) { }
		}

		public void Dispose() { _listener.Close(); }
	}

	/// <summary>Steps frames, with a little wall-clock time between them for the server to answer, until the log holds text.</summary>
	void StepUntilLogged(string text)
	{
		for (int i = 0; i < 500 && !_log.ToString().Contains(text); i++)
		{
			Thread.Sleep(10);
			Harness.Frames(1);
		}
		Assert.Contains(text, _log.ToString());
	}

	/// <summary>
	/// The network save and the requests, against a server on 127.0.0.1: the save's GET, and the forms' fields posted
	/// (text, numbers as their decimal text); the reply is routed by its id: "save" logs its data, "print_value" the reply.
	/// </summary>
	[Fact]
	public void NetworkRequestsReachTheServerAndRepliesAreRoutedByTheirId()
	{
		using (Server server = new Server())
		{
			Harness.ToStartMenu();
			NetworkController network = Harness.Active<NetworkController>();
			network.BASE_URL = server.Url;

			network.NetworkSaveData("not sent");
			StepUntilLogged("slot-1 saved");
			Assert.Contains("Network Response: save", _log.ToString());
			network.NetworkGet(server.Url + "/value");
			StepUntilLogged("Print Value: {\"id\":\"print_value\",\"value\":7}");
			network.NetworkFormGet(server.Url + "/form", new Dictionary<string, string> { { "name", "Zoë" }, { "shop", "Tools" } });
			StepUntilLogged("Network Response: form");
			network.NetworkFormCountGet(server.Url + "/count", new Dictionary<string, int> { { "gold", 1500 }, { "days", -3 } });
			StepUntilLogged("Network Response: count");
			network.NetworkPost(server.Url + "/post", new Dictionary<string, string> { { "slot", "1" } });
			StepUntilLogged("Network Response: post");

			Assert.Equal(new[] { "GET /save ", "GET /value ", "POST /form name=Zo%C3%AB&shop=Tools", "POST /count gold=1500&days=-3", "POST /post slot=1" },
				server.Requests);
			Assert.Empty(EngineHost.Errors);
		}
	}

	/// <summary>An error reply (404) is logged as a network error and routed nowhere.</summary>
	[Fact]
	public void NetworkErrorsAreLogged()
	{
		using (Server server = new Server())
		{
			Harness.ToStartMenu();
			NetworkController network = Harness.Active<NetworkController>();
			network.NetworkGet(server.Url + "/missing");
			StepUntilLogged("Network Error ###########404 Not Found");
			Assert.DoesNotContain("Network Response", _log.ToString());
			Assert.Empty(EngineHost.Errors);
		}
	}

	static string Mark(List<string> evaluated, string level) { evaluated.Add(level); return "mock " + level; }

	/// <summary>
	/// UnityMock.Debug in a build that defines DEBUG_LEVEL_WARN (this test project): its warnings and errors reach the
	/// engine's Debug, its plain logs are dropped, their arguments not even evaluated.
	/// </summary>
	[Fact]
	public void UnityMockDebugKeepsWarningsAndErrorsAtTheWarnLevel()
	{
		Harness.Start();
		List<string> evaluated = new List<string>();
		UnityMock.Debug.Log(Mark(evaluated, "log"));
		UnityMock.Debug.LogWarning(Mark(evaluated, "warning"));
		UnityMock.Debug.LogError(Mark(evaluated, "error"));

		Assert.Equal(new[] { "warning", "error" }, evaluated);
		Assert.DoesNotContain("mock log", _log.ToString());
		Assert.Contains("mock warning", _errors.ToString());
		Assert.Equal(new[] { "mock error" }, EngineHost.Errors);
	}
}
