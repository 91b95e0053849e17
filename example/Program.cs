/*
 * Drives the game without a window from the command line. It parses options and one of four
 * commands, then loads the first scene and steps frames through EngineLoop. It clicks through the
 * language choice, the first-launch layout and the nickname prompt, the same way a player would.
 * It then starts hosting, joins, starts single player, or prints the server list and exits. For
 * the other commands it runs frames until the time limit, Ctrl+C or the end of stdin, and types
 * each stdin line into the in-game chat.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Starts the game headless: passes the language screen and the first launch as a player does, presses
	/// the button the command names, then runs frames in real time; a line on stdin is sent as a chat message.
	/// </summary>
	public static class Program
	{
		const string Usage = "usage: Example (host <relay host[:port]> <room> | join <relay host[:port]> <room> | singleplayer | browse)"
			+ " [--master URL] [--port N] [--prefs FILE] [--nick NAME] [--seconds N]";

		public static int Main(string[] args)
		{
			var positional = new System.Collections.Generic.List<string>();
			// With no --prefs, PlayerPrefs keeps its default file path.
			string master = Environment.GetEnvironmentVariable("MASTER_SERVER_URL") ?? "http://127.0.0.1:8080", prefs = null, nick = "Player";
			double seconds = double.PositiveInfinity;
			for (int i = 0; i < args.Length; i++)
			{
				// Each option takes the next argument. An option given as the last argument lands
				// in positional instead, which then fails the command check.
				if (args[i] == "--master" && i + 1 < args.Length) master = args[++i];
				else if (args[i] == "--port" && i + 1 < args.Length) Scenes.Port = ushort.Parse(args[++i]);
				else if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
				else if (args[i] == "--nick" && i + 1 < args.Length) nick = args[++i];
				else if (args[i] == "--seconds" && i + 1 < args.Length) seconds = double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
				else positional.Add(args[i]);
			}
			string command = positional.Count > 0 ? positional[0] : "";
			// Host and join need exactly three positional words. The other two commands ignore any
			// extra words.
			if (!(command == "singleplayer" || command == "browse" || ((command == "host" || command == "join") && positional.Count == 3)))
			{
				Console.Error.WriteLine(Usage);
				// Exit code 2 marks a usage error.
				return 2;
			}
			if (prefs != null) PlayerPrefs.FilePath = prefs;
			MasterServerClient.ConfigureBaseUrl(master);

			Scenes.Install();
			SceneManager.LoadScene(0);
			// One frame lets the first scene run its start code before any button is pressed.
			EngineLoop.Frame();
			if (PlayerPrefs.GetInt("LanguageSelected") != 1) Scenes.Press("eng");
			// Waits up to 10 seconds of frames for the menu scene to become active.
			EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Menu, 10f);
			EngineLoop.Frame();
			var menu = UnityEngine.Object.FindObjectOfType<MenuCanvasScript>();
			// When layout 9 of the menu is showing, Continue is pressed to get past it.
			if (Scenes.Get<GameObject[]>(menu, "layouts")[9].activeSelf) Scenes.Press("Continue");
			// The nickname is typed in only when none is stored yet, so a prefs file that already
			// has one keeps it.
			if (string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerNickname")))
			{
				Scenes.Get<InputField>(menu, "playerNicknameInput").text = nick;
				Scenes.Press("Confirm");
			}
			EngineLoop.Frame();

			switch (command)
			{
				case "host":
					// The two positional words go into the address and port fields, as if typed,
					// before the button's method runs.
					menu.ipConnectionAdress.text = positional[1];
					Scenes.Get<InputField>(menu, "portField").text = positional[2];
					menu.StartHost();
					break;
				case "join":
					menu.ipConnectionAdress.text = positional[1];
					Scenes.Get<InputField>(menu, "portField").text = positional[2];
					menu.ConnectToServer();
					break;
				case "singleplayer":
					UnityEngine.Object.FindObjectOfType<MenuCanvasSingleplayerSettingsScript>().StartSinglePlayer();
					break;
				case "browse":
					var browser = UnityEngine.Object.FindObjectOfType<MenuServerbrowserScript>();
					var status = Scenes.Get<Text>(browser, "serverList_text");
					browser.RefreshServerList();
					// Runs frames until the status text changes, for at most 15 seconds.
					EngineLoop.RunUntil(() => status.text != "Refreshing server list...", 15f);
					Console.WriteLine(status.text);
					foreach (GameObject row in Scenes.Get<System.Collections.Generic.List<GameObject>>(browser, "serverList_buttonObjs"))
						Console.WriteLine(row.GetComponentInChildren<Text>().text);
					// Browse prints its result and returns without entering the frame loop.
					return 0;
			}

			var lines = new ConcurrentQueue<string>();
			bool stop = false;
			// Cancelling the event keeps the process alive, so the loop ends normally and the
			// network shutdown below still runs.
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop = true; };
			// ReadLine blocks, so it runs on a background thread that cannot keep the process
			// alive. End of input ends the run.
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
				stop = true;
			}) { IsBackground = true }.Start();

			// DateTime.MaxValue stands for no limit, because AddSeconds cannot take infinity.
			DateTime end = double.IsInfinity(seconds) ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(seconds);
			while (!stop && DateTime.UtcNow < end)
			{
				// Wakes at least once a second, or as soon as a line arrives. Queued lines are
				// then sent on the thread that runs the frames.
				EngineLoop.RunUntil(() => stop || !lines.IsEmpty || DateTime.UtcNow >= end, 1f);
				while (lines.TryDequeue(out string text)) Chat(text);
			}
			if (LobbyNetworkManagerScript._instance != null && LobbyNetworkManagerScript._instance.isNetworkActive)
			{
				LobbyNetworkManagerScript._instance.StopHost();
				// The condition is never true, so this simply runs half a second of frames to let
				// the stop take effect.
				EngineLoop.RunUntil(() => false, 0.5f);
			}
			return 0;
		}

		/// <summary>Types the line into the game scene's chat box and presses send; the menu shows no chat to type into.</summary>
		static void Chat(string text)
		{
			// Only the game scene has a chat box. Lines typed on the menu are dropped.
			if (GameCanvasScript._instance == null) return;
			Scenes.Get<InputField>(GameCanvasScript._instance, "chatBoxInput").text = text;
			GameCanvasScript._instance.SendMessage();
		}
	}
}
