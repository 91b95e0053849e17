/*
 * Gives every engine test a clean start and the steps a player takes to reach a given point of the
 * game. The constructor resets the simulated engine, sends PlayerPrefs to a new temp file, resets
 * the game's static settings and aims the relay and master server clients at a port where the
 * harness runs nothing, then installs the scenes. Dispose shuts the network down, kills the
 * launched processes and deletes the prefs files. The navigation helpers build on one another:
 * Menu passes the first-launch screens, HostLobby and Round start from it, and Spawn needs the
 * round that Round leaves. Server wraps a dotnet child process whose output the tests poll.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Tests share static state (EngineLoop, PlayerPrefs.FilePath and the game's statics), so this
/// collection runs them one at a time.
/// </summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>Fresh engine, prefs file and game statics per test; the example's scenes installed.</summary>
[Collection("engine")]
public abstract class EngineTest : IDisposable
{
	/// <summary>
	/// Found free once when the class loads and then released; the harness never starts a listener
	/// on it, so it serves as the address of a relay or master server that is absent.
	/// </summary>
	protected static readonly int DeadPort = FreePort();
	/// <summary>
	/// A new Guid per test instance keeps one test's saved prefs out of the next.
	/// </summary>
	readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
	readonly List<Server> servers = new List<Server>();
	readonly List<string> hostPrefs = new List<string>();

	/// <summary>
	/// The engine is reset and the prefs path changed first, and Scenes.Install runs only after
	/// every static below has its start value, so the installed scenes see nothing left from an
	/// earlier test.
	/// </summary>
	protected EngineTest()
	{
		EngineLoop.Reset();
		PlayerPrefs.FilePath = prefs;
		MenuCanvasScript.PlayerName = null; MenuCanvasScript.ErrorMessage = ""; MenuCanvasScript.reconnect = false;
		MenuCanvasScript.networkAddress = null; MenuCanvasScript.networkPort = "28642";
		SettingsManagerScript.Singleplayer = false; SettingsManagerScript.CheatMode = false; SettingsManagerScript.nicknameColor = Color.white;
		SettingsManagerScript.rainbowNicknameBoolean = false; SettingsManagerScript.noRespawnDelayBoolean = false; SettingsManagerScript.LocStr = "eng";
		SettingsManagerScript.qualityInt = -1; SettingsManagerScript.resolutionInt = -1; SettingsManagerScript.motionBlur = false; SettingsManagerScript.maxVolume = 0.8f;
		MenuCanvasUnlockablesScript.ScoreTotal = MenuCanvasUnlockablesScript.HighestScore = MenuCanvasUnlockablesScript.CurrentScore = 0;
		RelayRuntime.RoomId = ""; RelayRuntime.RelayHost = "127.0.0.1"; RelayRuntime.RelayPort = DeadPort;
		PauseScript._isPaused = true;
		// Master() points this at a real master server; until then listing calls go to the dead
		// port.
		MasterServerClient.ConfigureBaseUrl("http://127.0.0.1:" + DeadPort);
		Scenes.Port = (ushort)FreePort();
		Scenes.Install();
	}

	/// <summary>
	/// Each shutdown step is guarded, so a failure while stopping the network cannot keep the
	/// processes from being killed or the temp files from being deleted.
	/// </summary>
	public virtual void Dispose()
	{
		try
		{
			if (LobbyNetworkManagerScript._instance != null && LobbyNetworkManagerScript._instance.isNetworkActive)
				LobbyNetworkManagerScript._instance.StopHost();
		}
		catch { }
		try { RelayProxy.Ensure().StopAll(); } catch { }
		foreach (Server s in servers) s.Stop();
		EngineLoop.Reset();
		File.Delete(prefs);
		foreach (string file in hostPrefs) File.Delete(file);
	}

	protected static NetworkedGameManagerScript Mgr => NetworkedGameManagerScript._instance;
	protected static LobbyNetworkManagerScript Net => LobbyNetworkManagerScript._instance;
	protected static GameCanvasScript Canvas => GameCanvasScript._instance;
	protected static string Scene => SceneManager.GetActiveScene().name;
	/// <summary>
	/// Null while no local lobby player exists, which the tests read as not joined yet or already
	/// left.
	/// </summary>
	protected static LobbyPlayerScript LocalLobby() => Object.FindObjectsOfType<LobbyPlayerScript>().FirstOrDefault(p => p.isLocalPlayer);

	protected static T Get<T>(object target, string field) => Scenes.Get<T>(target, field);

	protected static void Set(object target, string field, object value) => Scenes.Set(target, field, value);

	/// <summary>A scene object with the component, its fields filled as a loaded scene holds them.</summary>
	protected static T Make<T>(bool active = true) where T : Component => Scenes.Make<T>(typeof(T).Name, active);

	/// <summary>Frames of simulated time until done().</summary>
	protected static bool SimUntil(Func<bool> done, float seconds)
	{
		// Steps 1/60 s frames, so seconds = 5 gives at most 300 frames; no frame runs when done()
		// already holds, and done() is evaluated once more after the loop so the result reflects
		// the last frame.
		for (float t = 0; t < seconds && !done(); t += 1f / 60f) EngineLoop.Frame();
		return done();
	}

	/// <summary>Starts at build index 0, the language screen, and picks English, which leads to the menu.</summary>
	protected static void PassLanguageScreen()
	{
		SceneManager.LoadScene(0);
		EngineLoop.Frame();
		Scenes.Press("eng");
		Assert.True(SimUntil(() => Scene == Scenes.Menu, 5), "menu after the language screen");
	}

	/// <summary>Loads the menu scene and passes the first launch as a player does: Continue, then the nickname and Confirm.</summary>
	protected static MenuCanvasScript Menu(string nick)
	{
		SceneManager.LoadScene(Scenes.Menu);
		EngineLoop.Frame();
		MenuCanvasScript menu = Object.FindObjectOfType<MenuCanvasScript>();
		GameObject[] layouts = Get<GameObject[]>(menu, "layouts");
		// Layout 9 carries Continue and layout 0 the nickname entry; each is handled only when its
		// layout is active, so the helper works whichever of them the menu shows.
		if (layouts[9].activeSelf) Scenes.Press("Continue");
		if (layouts[0].activeSelf)
		{
			Get<InputField>(menu, "playerNicknameInput").text = nick;
			Scenes.Press("Confirm");
		}
		return menu;
	}

	/// <summary>Hosts a multiplayer lobby from the menu (the relay is absent) and waits for the named local lobby player.</summary>
	protected static LobbyPlayerScript HostLobby(int relayPort = 0)
	{
		MenuCanvasScript menu = Menu("Ann");
		// With relayPort 0 the address aims at DeadPort, so the lobby is hosted with no relay
		// reachable; a local player with a non-empty Name marks that hosting finished.
		menu.ipConnectionAdress.text = "127.0.0.1:" + (relayPort == 0 ? DeadPort : relayPort);
		menu.StartHost();
		Assert.True(SimUntil(() => LocalLobby() != null && !string.IsNullOrEmpty(LocalLobby().Name), 10), "host lobby");
		return LocalLobby();
	}

	/// <summary>A single-player round from the menu (its screen set by setup), up to the end of map generation.</summary>
	protected static void Round(Action<MenuCanvasSingleplayerSettingsScript> setup = null)
	{
		Menu("Ann");
		var sp = Object.FindObjectOfType<MenuCanvasSingleplayerSettingsScript>();
		setup?.Invoke(sp);
		sp.StartSinglePlayer();
		// DocumentsAmount above zero marks that generation has placed the documents, the point
		// every round-based test starts from.
		Assert.True(SimUntil(() => Mgr != null && Mgr.GameHasStarted && Mgr.DocumentsAmount > 0, 15), "round");
	}

	protected static PlayerScript Spawn(int playerClass = 0, int model = 6)
	{
		Canvas.SetPlayerClass(playerClass);
		// The class is set first; the model only when the round does not pick characters at
		// random.
		if (!Mgr.RandomChar) Canvas.SetPlayerModel(model);
		Assert.True(SimUntil(() => Mgr.localGamePlayer != null, 5), "spawn");
		return Mgr.localGamePlayer;
	}

	protected static int FreePort()
	{
		// Port 0 lets the system choose a free loopback port; the listener is stopped at once so a
		// launched process can take it.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>
	/// One child process run under dotnet, its stdout and stderr gathered into one log that Has,
	/// Count and WaitFor search.
	/// </summary>
	protected sealed class Server
	{
		public Process Process;
		readonly StringBuilder log = new StringBuilder();
		public string Url;
		public int Port;

		public Server(string dll, string args)
		{
			// DOTNET_HOST_PATH, when set, names the dotnet executable; otherwise "dotnet" is
			// looked up on the path. The dll is taken from the test's output directory.
			string dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
			var info = new ProcessStartInfo(dotnet, "\"" + Path.Combine(AppContext.BaseDirectory, dll) + "\" " + args)
			{ RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, UseShellExecute = false };
			Process = Process.Start(info);
			// The output handlers run on other threads, so every access to the log takes its lock.
			Process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
			Process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
			Process.BeginOutputReadLine();
			Process.BeginErrorReadLine();
		}

		public bool Has(string text) { lock (log) return log.ToString().Contains(text); }

		/// <summary>
		/// Occurrences are pieces minus one: a log holding "Room 28642 hosted" twice splits into
		/// three pieces, giving 2.
		/// </summary>
		public int Count(string text) { lock (log) return log.ToString().Split(text).Length - 1; }

		public bool WaitFor(string text, double seconds)
		{
			// Polls every 50 ms until the text shows up or the deadline passes, then checks once
			// more so text arriving at the last moment still counts.
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (!Has(text) && DateTime.UtcNow < end) Thread.Sleep(50);
			return Has(text);
		}

		public void Stop()
		{
			// Kill(true) ends the whole process tree; errors are swallowed so Dispose goes on to
			// the other servers.
			try { if (!Process.HasExited) Process.Kill(true); Process.WaitForExit(5000); } catch { }
		}
	}

	protected Server Launch(string dll, string args)
	{
		// Registered in servers so Dispose stops it even when the test fails.
		var s = new Server(dll, args);
		servers.Add(s);
		return s;
	}

	/// <summary>The example hosting the room through the relay in its own process, listed with the master server; its prefs file goes with the test.</summary>
	protected Server Host(Server relay, int room, string master)
	{
		// Each host gets its own prefs file, listed in hostPrefs for Dispose to delete.
		string file = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid() + ".json");
		hostPrefs.Add(file);
		return Launch("Example.dll", $"host 127.0.0.1:{relay.Port} {room} --prefs {file} --nick Host --master {master} --seconds 120");
	}

	protected Server Relay()
	{
		// The port is chosen before launch and passed as the relay's argument; its "Relay
		// listening" line, within 20 s, marks it ready.
		int port = FreePort();
		Server s = Launch("Relay.dll", port.ToString());
		s.Port = port;
		Assert.True(s.WaitFor("Relay listening", 20), "relay up");
		return s;
	}

	protected Server Master()
	{
		int port = FreePort();
		Server s = Launch("MasterServer.dll", "http://127.0.0.1:" + port + "/");
		s.Url = "http://127.0.0.1:" + port;
		Assert.True(s.WaitFor("Master server listening", 20), "master up");
		// From here the game's master server client talks to this process instead of the dead
		// port.
		MasterServerClient.ConfigureBaseUrl(s.Url);
		return s;
	}

	/// <summary>
	/// Shared by all tests; the 2 s timeout keeps a polling loop from hanging on an absent server.
	/// </summary>
	static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };

	protected static string Servers(Server master)
	{
		// Any failure gives an empty string, so a poll using Contains simply reads as not listed
		// yet.
		try { return http.GetStringAsync(master.Url + "/servers").Result; } catch { return ""; }
	}

	protected static void Post(Server master, string path, string json)
	{
		// A non-success status throws and fails the test.
		http.PostAsync(master.Url + path, new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
	}
}
