/*
 * Runs each job a player or host does, end to end, through the harness. The game is reached from
 * its menu and driven with pressed UI buttons, simulated keys, buttons and axes, and the public
 * methods the UI calls, while private fields read through Get check the outcome. Network jobs
 * launch a relay, a master server or a separate hosting process and wait on their logs;
 * single-player jobs use Round and Spawn, then move the player with WalkTo and Face, which act
 * only through input axes. Time moves only when a helper runs frames, so every wait is a bounded
 * number of simulated frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test per job a player or host does with the game, run from the job's start as its user runs it.</summary>
public class JobTests : EngineTest
{
	[Fact]
	public void Job01_FirstLaunchAndNickname()
	{
		PassLanguageScreen();
		EngineLoop.Frame();
		MenuCanvasScript menu = Object.FindObjectOfType<MenuCanvasScript>();
		GameObject[] layouts = Get<GameObject[]>(menu, "layouts");
		// On a first launch the menu shows layout 9; its Continue leads to layout 0, the nickname
		// entry.
		Assert.True(layouts[9].activeSelf);
		Scenes.Press("Continue");
		Assert.True(layouts[0].activeSelf);
		var nick = Get<InputField>(menu, "playerNicknameInput");
		// An empty nickname is refused with an alert; a non-empty one opens layout 1 and is saved
		// under "PlayerNickname".
		nick.text = "";
		Scenes.Press("Confirm");
		Assert.Equal("You can't play without a nickname.", menu.alertText.text);
		nick.text = "Ann";
		Scenes.Press("Confirm");
		Assert.True(layouts[1].activeSelf && !layouts[0].activeSelf);
		Assert.Equal("Ann", PlayerPrefs.GetString("PlayerNickname"));
	}

	[Fact]
	public void Job02_HostAGame()
	{
		Server relay = Relay(), master = Master();
		MenuCanvasScript menu = Menu("Ann");
		// The address field holds the relay, and the port field becomes the room number, which the
		// relay logs as "Room 4242 hosted" and the listing shows as the port.
		menu.ipConnectionAdress.text = "127.0.0.1:" + relay.Port;
		Get<InputField>(menu, "portField").text = "4242";
		menu.StartHost();
		// The listing's JSON must report one player and a server name built from the nickname.
		Assert.True(EngineLoop.RunUntil(() => Mgr != null && LocalLobby() != null && Servers(master).Contains("\"players\":1"), 20));
		Assert.Contains("\"port\":4242", Servers(master));
		Assert.Contains("Ann's Server", Servers(master));
		Assert.True(relay.WaitFor("Room 4242 hosted", 5));
		Net.StopHost();
		// Stopping the host takes its entry off the listing within 10 s.
		Assert.True(EngineLoop.RunUntil(() => !Servers(master).Contains("4242"), 10));
	}

	[Fact]
	public void Job03_JoinAGame()
	{
		Server relay = Relay();
		// This host registers with the dead port, so it is never listed; the guest reaches it by
		// relay address and room number.
		Server host = Host(relay, 5151, "http://127.0.0.1:" + DeadPort);
		Assert.True(relay.WaitFor("Room 5151 hosted", 30), "host up");
		// Colour correction saved as on, so joining must show colour grading enabled and its panel
		// active.
		PlayerPrefs.SetInt("player_colorcor", 1);
		MenuCanvasScript menu = Menu("Guest");
		// With an empty address the join is refused with an alert and nothing connects.
		menu.ipConnectionAdress.text = "";
		menu.ConnectToServer();
		Assert.Equal("Can't connect to the relay without address.", menu.alertText.text);
		menu.ipConnectionAdress.text = "127.0.0.1:" + relay.Port;
		Get<InputField>(menu, "portField").text = "5151";
		menu.ConnectToServer();
		Assert.True(EngineLoop.RunUntil(() => LocalLobby() != null, 30), "joined");
		// The game scene's settings load before the game manager arrives: colour grading as saved, the HUD revealed.
		Object.FindObjectOfType<PostProcessVolume>().profile.TryGetSettings(out ColorGrading grading);
		Assert.True(grading.enabled.value && Get<GameObject>(MenuSettingsScript.instance, "cc_panel").activeSelf);
		Assert.True(Get<Animator>(Canvas, "gameUI_anim").GetBool("ui_2"));
		// Leaving after a round with the auto-reconnect on: the countdown joins the same room again.
		MenuCanvasScript.reconnect = true;
		Net.DisconnectFromGame();
		Assert.True(EngineLoop.RunUntil(() => Scene == Scenes.Menu && LocalLobby() == null, 10), "back to menu");
		EngineLoop.Frame();
		Assert.Equal("127.0.0.1:" + relay.Port, Object.FindObjectOfType<MenuCanvasScript>().ipConnectionAdress.text); // the relay, not the local proxy
		Assert.True(EngineLoop.RunUntil(() => LocalLobby() != null, 30), "reconnected");
		// Killing the host process must bring the guest back to the menu with networking stopped.
		host.Stop();
		Assert.True(EngineLoop.RunUntil(() => Scene == Scenes.Menu && !Net.isNetworkActive, 15), "disconnect returns to the menu");
	}

	[Fact]
	public void Job04_ServerBrowser()
	{
		Server relay = Relay(), master = Master();
		Host(relay, 6001, master.Url);
		// This time the host is listed with the real master, as port 6001.
		Assert.True(EngineLoop.RunUntil(() => Servers(master).Contains("\"port\":6001"), 30), "host listed");
		RelayRuntime.RelayPort = relay.Port; // the relay port that listed servers are reached on
		Menu("Ann");
		var browser = Object.FindObjectOfType<MenuServerbrowserScript>();
		browser.RefreshServerList();
		// The refresh is done once the list's status text is empty; then the single listed server
		// has exactly one row.
		Assert.True(EngineLoop.RunUntil(() => Get<Text>(browser, "serverList_text").text == "", 10));
		GameObject row = Assert.Single(Get<List<GameObject>>(browser, "serverList_buttonObjs"));
		Assert.Contains("Host's Server", row.GetComponentInChildren<Text>().text);
		// Invoking the row's button joins that server.
		row.GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineLoop.RunUntil(() => LocalLobby() != null, 30), "joined from the menu's list");
		Net.DisconnectFromGame();
		Assert.True(EngineLoop.RunUntil(() => Scene == Scenes.Menu && LocalLobby() == null, 10), "back to the menu");
		// The F5 browser: the list with the relay's ping, and its Join.
		Press(b => Input.SetKey(KeyCode.F5, b));
		var f5 = Object.FindObjectOfType<InGameServerBrowserIMGUI>();
		// pings maps each listed server to its measured ping; one entry means the host's ping is
		// in, and a value of zero or more is taken as the relay's answer.
		Assert.True(EngineLoop.RunUntil(() => Get<Dictionary<MasterServerClient.ServerInfo, int>>(f5, "pings").Count == 1, 10));
		Assert.True(Get<Dictionary<MasterServerClient.ServerInfo, int>>(f5, "pings").Values.Single() >= 0, "the relay answers the ping");
		Assert.Equal("Host's Server", Assert.Single(Get<List<MasterServerClient.ServerInfo>>(f5, "servers")).name);
		// Clicks the IMGUI button labelled Join for the listed server.
		Input.ClickGUI("Join");
		Assert.True(EngineLoop.RunUntil(() => LocalLobby() != null, 30), "joined from the F5 browser");
	}

	[Fact]
	public void Job05_SinglePlayer()
	{
		Menu("Ann");
		var sp = Object.FindObjectOfType<MenuCanvasSingleplayerSettingsScript>();
		// Map size 48, with win-condition toggle 2 on and 1 off, gives a session game in LastStand
		// mode, and the local player is ready without pressing Ready.
		sp.mapSize.value = 48;
		sp.winCondsToggles[1].isOn = false;
		sp.winCondsToggles[2].isOn = true;
		sp.StartSinglePlayer();
		Assert.True(SimUntil(() => Mgr != null && Mgr.GameHasStarted, 10));
		Assert.True(LocalLobby().ReadyToBegin);
		Assert.Equal(48, Mgr.MapSize);
		Assert.True(Mgr.SessionGame);
		Assert.Equal(NetworkedGameManagerScript.GameMode.LastStand, Mgr.currentGameMode);
	}

	[Fact]
	public void Job06_PlayerSettings()
	{
		// Saved before the round, so the settings load them: the stored 0.5 shows as 50 on the 0
		// to 100 slider, and blur 1 ticks the toggle and enables MotionBlur.
		PlayerPrefs.SetFloat("player_gameVolume", 0.5f);
		PlayerPrefs.SetInt("player_blur", 1);
		Round();
		MenuSettingsScript ms = MenuSettingsScript.instance;
		Assert.Equal(50f, ms.gameVolume.value, 3);
		Assert.True(ms.MotionBlur.isOn);
		Object.FindObjectOfType<PostProcessVolume>().profile.TryGetSettings(out MotionBlur blur);
		Assert.True(blur.enabled.value);
		// Moving the slider to 30 sets the listener to 0.3 at once; only ApplySettings saves 0.3
		// to prefs.
		ms.gameVolume.value = 30;
		ms.OnAudioSliderMoved();
		Assert.Equal(0.3f, AudioListener.volume, 3);
		ms.ApplySettings();
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("player_gameVolume"), 3);
		// The argument is one above the quality index: 1 shows the name of level 0.
		ms.TranslateQuality(1);
		Assert.Equal("Quality: " + QualitySettings.names[0], Get<Text>(ms, "quality").text);
	}

	[Fact]
	public void Job07_UnlockablesAndScore()
	{
		// 17001 is enough for RainbowNickname but not NoRespawnDelay; adding 8000 saves 25001, and
		// at that total random names begin with "Cpt. ".
		PlayerPrefs.SetInt("TotalScorePlayer", 17001);
		var un = Menu("Ann").GetComponent<MenuCanvasUnlockablesScript>();
		Assert.Equal(17001, MenuCanvasUnlockablesScript.ScoreTotal);
		Assert.True(Get<Toggle>(un, "RainbowNickname").interactable);
		Assert.False(Get<Toggle>(un, "NoRespawnDelay").interactable);
		MenuCanvasUnlockablesScript.AddScore(8000);
		Assert.Equal(25001, PlayerPrefs.GetInt("TotalScorePlayer"));
		Assert.StartsWith("Cpt. ", LobbyPlayerScript.GetRandomName());
		// This dev input makes RiflemanLMG interactable.
		Get<InputField>(un, "devInput").text = "Quentara give me all";
		un.BracketMenuInput();
		Assert.True(Get<Toggle>(un, "RiflemanLMG").interactable);
		// Only the red slider is moved, and the colour comes out (1, 0, 0), so green and blue stay
		// at 0.
		Get<Slider>(un, "nicknameRedColor").value = 1;
		un.ChangeCustomColorSetting();
		Assert.Equal(new Color(1, 0, 0), SettingsManagerScript.nicknameColor);
	}

	[Fact]
	public void Job08_LanguageAndTexts()
	{
		PassLanguageScreen();
		// English is saved as LanguageSelected 1, and each label's text must equal entry id of the
		// table at its path.
		Assert.Equal(1, PlayerPrefs.GetInt("LanguageSelected"));
		EngineLoop.Frame();
		UITextLocScript[] labels = Object.FindObjectsOfType<UITextLocScript>();
		Assert.NotEmpty(labels);
		foreach (UITextLocScript label in labels)
		{
			Assert.NotEmpty(label.GetComponent<Text>().text);
			Assert.Equal(UITextLocScript.GetLocalizationText(Get<string>(label, "path"))[Get<int>(label, "id")], label.GetComponent<Text>().text);
		}
		Assert.Contains(DateTime.Now.Year.ToString(), Object.FindObjectOfType<CopyrightTextScript>().GetComponent<Text>().text);
		// With the language saved, loading build index 0 again reaches the menu without another
		// choice.
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		Assert.True(SimUntil(() => Scene == Scenes.Menu, 5));
	}

	[Fact]
	public void Job09_Lobby()
	{
		LobbyPlayerScript me = HostLobby();
		// With ScoreTotal reset to 0 the host is named "Sgt. ", and the white nickname colour
		// shows as FFFFFFFF.
		Assert.StartsWith("Sgt. ", me.Name);
		Assert.Equal("Ann", me.Nickname);
		Assert.Equal("FFFFFFFF", me.NicknameColorHTML);
		// With modifiers on, the lone host's ready starts the round with a rolled modifier other
		// than Nothing.
		Mgr.NetworkGameModificators = true;
		Canvas.ToggleReady();
		Assert.True(me.ReadyToBegin);
		Assert.True(SimUntil(() => Mgr.GameHasStarted, 5));
		Assert.NotEqual(NetworkedGameManagerScript.GameModificator.Nothing, Mgr.gamemod);
	}

	[Fact]
	public void Job10_Chat()
	{
		LobbyPlayerScript me = HostLobby();
		Get<InputField>(Canvas, "chatBoxInput").text = "hello all";
		Canvas.SendMessage();
		var chat = Object.FindObjectOfType<ChatManagerScript>();
		Text chatText = Get<Text>(chat, "ChatText");
		Assert.True(SimUntil(() => chatText.text.Contains("hello all"), 2));
		// A sent line shows as the sender's name in brackets, a closing colour tag and the text.
		Assert.Contains($"[{me.Name}]:</color> hello all", chatText.text);
		// One sent line plus 30 written ones is 31, of which the chat keeps 25 non-empty lines.
		for (int i = 0; i < 30; i++) chat.WriteMessage("line " + i);
		Assert.Equal(25, chatText.text.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Length);
	}

	[Fact]
	public void Job11_ServerSettings()
	{
		// The host's server_settings.ini, one value on each even line, with the other platform's line ends.
		string ini = Path.Combine(Application.dataPath, "server_settings.ini");
		string[] lines = Enumerable.Repeat("0", 65).ToArray();
		for (int i = 10; i <= 28; i += 2) lines[i] = "1";
		(lines[48], lines[52]) = ("32", "From the file");
		// Joined with the line end the current platform does not use: "\r\n" where it uses "\n",
		// else "\n".
		File.WriteAllText(ini, string.Join(Environment.NewLine == "\n" ? "\r\n" : "\n", lines));
		try
		{
			// The file is deleted once the host has read it, before the settings screen is used.
			HostLobby();
			Assert.True(SimUntil(() => Mgr.MessageOfTheDay == "From the file", 3), "settings file applied");
		}
		finally { File.Delete(ini); }
		MenuCanvasServerSettingsScript s = MenuCanvasServerSettingsScript.inst;
		// With all four classes off, ApplySettings refuses with an alert and applies nothing.
		s.Recon.isOn = s.Force.isOn = s.Medic.isOn = s.SpecOp.isOn = false;
		s.ApplySettings();
		Assert.Equal("At least one class should be available to start the game.", Canvas.alertText.text);
		s.Medic.isOn = true;
		// Two win conditions clicked one after the other: the last one clicked is played.
		s.winCondsToggles[(int)NetworkedGameManagerScript.GameMode.Hardcore].isOn = true;
		s.winCondsToggles[(int)NetworkedGameManagerScript.GameMode.LastStand].isOn = true;
		// LastStand turns random spawns on, which random classes and characters together refuse.
		s.RandomClass.isOn = s.RandomCharacter.isOn = true;
		s.ApplySettings();
		Assert.Equal("Random spawns won't work with both random classes and characters turned on.", Canvas.alertText.text);
		s.RandomCharacter.isOn = false;
		s.messageOfTheDay.text = "Welcome";
		s.ApplySettings();
		// Only Medic, index 2 of ClassInfo, is on, and the mode is LastStand, the toggle clicked
		// last.
		Assert.Equal(new[] { false, false, true, false }, Mgr.ClassInfo.ToArray());
		Assert.Equal(NetworkedGameManagerScript.GameMode.LastStand, Mgr.currentGameMode);
		Assert.Equal(-5, Mgr.RestartInterval);
		Assert.Equal("Welcome", s.motd.text);
		// Text typed but not applied goes back to the applied message within 3 s.
		s.messageOfTheDay.text = "typed";
		Assert.True(SimUntil(() => s.messageOfTheDay.text == "Welcome", 3));
		// The host can start the round without waiting for ready.
		s.StartGameManually();
		Assert.True(SimUntil(() => Mgr.GameHasStarted, 3));
	}

	[Fact]
	public void Job12_ClassPerkModelAndSpawn()
	{
		Round();
		// Class 2 with model 6 gives a Medic human wearing skin 6, with the HUD shown and at least
		// one weapon in the inventory.
		var human = Assert.IsType<PlayerHumanScript>(Spawn(2, 6));
		Assert.True(SimUntil(() => human.currentClass == PlayerHumanScript.PlayerClass.Medic && human.ModelSkin == 6, 2));
		Assert.True(Get<GameObject>(Canvas, "GameUiObj").activeSelf);
		Assert.Contains(human.wpnmgr.GetInventoryWeapons(), id => id != 0);
	}

	[Fact]
	public void Job13_MapGeneration()
	{
		Round();
		DoorScript[] doors = Object.FindObjectsOfType<DoorScript>();
		Assert.NotEmpty(doors);
		// Every door gets a clearance from 0 to 5, a four-character name and an Interactable
		// collider.
		Assert.All(doors, d => { Assert.InRange(d.ClearanceLevel, 0, 5); Assert.Equal(4, d.DoorName.Length); Assert.Equal("Interactable", d.GetComponent<Collider>().tag); });
		// The corridor rooms overlap nothing, so all that the map size allows stand.
		Assert.Equal(Mgr.MapSize / 3, Object.FindObjectsOfType<RandomRoomScript>().Count(r => r.name.StartsWith("Corridor")));
		// Three document pickups are placed, each Interactable and matching DocumentsAmount, along
		// with 8 to 15 corpse objects.
		InteractScriptNet[] docs = Object.FindObjectsOfType<InteractScriptNet>().Where(i => i.task == InteractScriptNet.InteractTask.DocumentPickup).ToArray();
		Assert.Equal(3, docs.Length);
		Assert.All(docs, d => Assert.Equal("Interactable", d.GetComponent<Collider>().tag));
		Assert.Equal(3, Mgr.DocumentsAmount);
		Assert.InRange(Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("RandGen_roomCorpse")), 8, 15);
	}

	[Fact]
	public void Job14_GameModesAndTimer()
	{
		// One document, so the bots that each find wakes don't end the walk.
		Round(sp => sp.docsAmnt.value = 1);
		// The lights are gathered including inactive ones, since some rooms start dark; picking up
		// the document must switch all of them on.
		Light[] roomLights = Object.FindObjectsOfType<RandomRoomScript>().SelectMany(r => r.GetComponentsInChildren<Light>(true)).ToArray();
		Assert.Contains(roomLights, l => !l.gameObject.activeSelf);
		PlayerScript p = Spawn();
		Mgr.Networkgamemod = NetworkedGameManagerScript.GameModificator.LightsOut; // a rolled modifier: the generator then shows its hint
		// Single() requires exactly one document pickup, which docsAmnt 1 gives.
		WalkTo(p, Object.FindObjectsOfType<InteractScriptNet>().Single(i => i.task == InteractScriptNet.InteractTask.DocumentPickup).transform.position, 1);
		Press("Interact");
		Assert.True(SimUntil(() => roomLights.All(l => l.gameObject.activeSelf), 2));
		Assert.Equal(1, Mgr.DocumentsCollected);
		Assert.Equal("...", Get<Text>(Canvas, "PlayerHintText").text); // the generator's effect on the local player
		string hq = Get<Text>(Canvas, "hqMsgs").text;
		// One of the "foldersenough" messages past its first entry must appear in the HQ text.
		Assert.Contains(UITextLocScript.GetLocalizationText("hqmessages/foldersenough").Skip(1), m => hq.Contains(m));
		// The round timer keeps running: 2 s within 5.
		Assert.True(EngineLoop.RunUntil(() => Mgr.GameTimer >= 2, 5));
	}

	/// <summary>Holds a key or button for a frame, then lets it go.</summary>
	static void Press(Action<bool> hold)
	{
		// The press spans two frames, one held and one released, so code watching for a press or
		// for a release sees each once.
		hold(true);
		EngineLoop.Frame();
		hold(false);
		EngineLoop.Frame();
	}

	[Fact]
	public void Job15_PlayerLife()
	{
		Round();
		Mgr.NetworkSelfRevivals = true;
		PlayerScript p = Spawn(2);
		// 50 damage leaves 50 health; Alpha2 takes the Medic's morphine, and firing it heals 40 to
		// reach 90.
		Mgr.HurtPlayer(50, p.netId);
		Assert.Equal(50f, p.PlayerHealth);
		Press(b => Input.SetKey(KeyCode.Alpha2, b));
		Assert.True(SimUntil(() => p.wpnmgr.getCurrentWeaponScript().TypeOfAmmunition == "morphine", 2), "morphine in hand");
		Press(b => Input.SetButton("Fire1", b));
		Assert.True(SimUntil(() => p.PlayerHealth == 90f, 2), "morphine heals");
		// With self revivals on, a further 100 damage knocks the player out instead of killing and
		// shows the QTE; six Fire1 presses pass it, leaving 5 to 10 health.
		Mgr.HurtPlayer(100, p.netId);
		Assert.True(p.KnockedOut);
		Assert.True(Get<GameObject>(Canvas, "qteObj").activeSelf);
		for (int i = 0; i < 6; i++) Press(b => Input.SetButton("Fire1", b));
		Assert.True(SimUntil(() => !p.KnockedOut, 2), "revived by the QTE");
		Assert.InRange(p.PlayerHealth, 5f, 10f);
	}

	[Fact]
	public void Job16_WeaponsAndInventory()
	{
		Round();
		WeaponManager wm = Spawn(0).wpnmgr;
		// Class 0 holds the 9mm pistol in slot 1; twelve shots 0.2 s apart empty its 12-round
		// magazine.
		Press(b => Input.SetKey(KeyCode.Alpha1, b));
		Assert.True(SimUntil(() => wm.getCurrentWeaponScript().TypeOfAmmunition == "9mm", 2), "pistol in hand");
		WeaponScript pistol = wm.getCurrentWeaponScript();
		for (int i = 0; i < 12; i++) { Press(b => Input.SetButton("Fire1", b)); EngineLoop.Run(0.2f); }
		Assert.Equal(0, pistol.AmmoIn);
		// Reloading fills the magazine to 12 and leaves 12 rounds in the 9mm reserve.
		Press(b => Input.SetButton("Reload", b));
		Assert.True(SimUntil(() => pistol.AmmoIn == 12 && pistol.canShoot, 2), "reloaded");
		Assert.Equal(12, wm.ammunition["9mm"]);
		// Drop clears slot 0 and leaves a pickup with inventoryId 1 that keeps the 12 loaded
		// rounds; Interact puts it back in slot 0, and the same weapon script holds 12 again.
		Press(b => Input.SetButton("Drop", b));
		Assert.True(SimUntil(() => wm.GetInventoryWeapons()[0] == 0, 2), "dropped");
		PickupItemScript dropped = Object.FindObjectsOfType<PickupItemScript>().Single(i => i.inventoryId == 1);
		Assert.Equal(12, dropped.AmmoIn);
		Press(b => Input.SetButton("Interact", b));
		Assert.True(SimUntil(() => dropped == null && wm.GetInventoryWeapons()[0] == 1, 2), "picked up again");
		Assert.Equal(12, pistol.AmmoIn);
	}

	[Fact]
	public void Job17_Interaction()
	{
		Round();
		PlayerScript p = Spawn();
		// The nearest door, its rolled clearance set to 0, opens with Interact.
		DoorScript door = Object.FindObjectsOfType<DoorScript>().OrderBy(d => (d.transform.position - p.transform.position).sqrMagnitude).First();
		door.NetworkClearanceLevel = 0;
		EngineLoop.Run(1f); // past the cooldown of a door the generation opened
		// Each Interact toggles the door, so the checks compare with its state before the first
		// one.
		bool was = door.isOpened;
		WalkTo(p, door.transform.position + Vector3.up, 1.5f);
		Press("Interact");
		Assert.NotEqual(was, door.isOpened);
		// At clearance 1 and no keycard held, Interact asks for the passcode, which the keypad enters.
		door.NetworkClearanceLevel = 1;
		EngineLoop.Run(1f);
		Press("Interact");
		Assert.True(Get<GameObject>(Canvas, "doorCodeUi").activeSelf);
		// The passcode's digits are pressed one by one (4821 sends 4, 8, 2, 1), which toggles the
		// door back to was.
		foreach (char digit in door.Passcode.ToString()) Canvas.OnDoorLockButtonPressed(digit - '0');
		Canvas.OnDoorLockEnterPressed();
		Assert.Equal(was, door.isOpened);
		// The hall's keycard raises the clearance: picked up and held, it opens the level-1 door.
		WalkTo(p, Object.FindObjectsOfType<PickupItemScript>().First(i => i.inventoryId == 12).transform.position, 1.5f);
		Press("Interact");
		// The slot that took keycard 12 is selected with the matching number key: slot 2 is
		// Alpha3.
		int slot = Array.IndexOf(p.wpnmgr.GetInventoryWeapons(), 12);
		Press(b => Input.SetKey(KeyCode.Alpha1 + slot, b));
		EngineLoop.Run(1f);
		WalkTo(p, door.transform.position + Vector3.up, 1.5f);
		Press("Interact");
		Assert.NotEqual(was, door.isOpened);
		// A task object: the generator gives its score.
		int score = MenuCanvasUnlockablesScript.CurrentScore;
		WalkTo(p, Object.FindObjectsOfType<InteractScriptNet>().First(i => i.task == InteractScriptNet.InteractTask.GeneratorStart).transform.position, 1.5f);
		Press("Interact");
		// Starting the generator adds 250 to the round score.
		Assert.Equal(score + 250, MenuCanvasUnlockablesScript.CurrentScore);
		// The note opens in the document reader.
		WalkTo(p, Object.FindObjectOfType<NoteInteractableScript>().transform.position, 1.5f);
		Press("Interact");
		Assert.True(Get<GameObject>(Canvas, "noteUiObj").activeSelf);
		// The note shows entry 1 of the tasks table.
		Assert.Equal(UITextLocScript.GetLocalizationText("hqmessages/tasks")[1], Get<Text>(Canvas, "noteText").text);
		Canvas.CloseDocumentsMenuUI();
		// The elevator: called with its floor-0 button, ridden to floor 1 from its panel.
		var elevator = Object.FindObjectOfType<ElevatorScript>();
		WalkTo(p, Object.FindObjectsOfType<ElevatorButtonScript>().First(b => b.currentFloor == 0).transform.position, 1.5f);
		Press("Interact");
		// The player steps onto the elevator to within 0.3 and faces its Interactable collider,
		// whose Interact opens the floor panel; floor 1 is reached above height 74.
		WalkTo(p, elevator.transform.position, 0.3f);
		Face(p, elevator.GetComponentsInChildren<Collider>().First(c => c.tag == "Interactable").transform.position);
		Press("Interact");
		Get<Button>(Canvas, "floor1_button").onClick.Invoke();
		Assert.True(SimUntil(() => elevator.currentFloor == 1 && p.transform.position.y > 74, 15), "rode to floor 1");
	}

	/// <summary>The player's way to a point: turn to it, walk (the Vertical axis) until within reach, face it again.</summary>
	static void WalkTo(PlayerScript p, Vector3 target, float reach)
	{
		Face(p, target);
		Input.SetAxis("Vertical", 1);
		// The distance ignores height, so a target above or below the floor is reached too; the
		// walk may take up to 90 s.
		Assert.True(SimUntil(() => new Vector3(target.x - p.transform.position.x, 0, target.z - p.transform.position.z).magnitude < reach, 90), "walked to " + target);
		Input.SetAxis("Vertical", 0);
		// Facing again at the end aims a following Interact at the target.
		Face(p, target);
	}

	/// <summary>Turns the view with the mouse (the Mouse X and Mouse Y axes) until the camera looks at the target.</summary>
	static void Face(PlayerScript p, Vector3 target)
	{
		Transform eye = p.GetComponentInChildren<Camera>().transform;
		// Three passes, each followed by 0.2 s, correct what one pass leaves.
		for (int i = 0; i < 3; i++)
		{
			Vector3 to = target - eye.position;
			// Pitch is minus the atan2 of height over horizontal distance and yaw the atan2 of x
			// over z, both in degrees, minus the current mouse rotation.
			Vector3 turn = new Vector3(-MathF.Atan2(to.y, new Vector3(to.x, 0, to.z).magnitude), MathF.Atan2(to.x, to.z), 0) * Mathf.Rad2Deg - p.freelookscr.currentMouseRot;
			// The yaw is wrapped into [-180, 180) to take the short way: 350 becomes (350 + 540) %
			// 360 - 180 = -10. Dividing by MouseSens turns the angle into one frame's axis input.
			Input.SetAxis("Mouse X", ((turn.y % 360 + 540) % 360 - 180) / SettingsManagerScript.MouseSens);
			Input.SetAxis("Mouse Y", -turn.x / SettingsManagerScript.MouseSens);
			EngineLoop.Frame();
			Input.SetAxis("Mouse X", 0);
			Input.SetAxis("Mouse Y", 0);
			EngineLoop.Run(0.2f);
		}
	}

	static void Press(string button) => Press(b => Input.SetButton(button, b));

	[Fact]
	public void Job18_MonsterBots()
	{
		Round();
		PlayerScript p = Spawn();
		// OnDocumentsAdd wakes a bot as a document find does; exactly one must exist afterwards.
		Object.FindObjectOfType<BotManagerScript>().OnDocumentsAdd();
		BotScript bot = Assert.Single(Object.FindObjectsOfType<BotScript>());
		// The player stands in its sight, in the room it woke in; it runs at them and strikes.
		p.transform.position = bot.transform.position + bot.transform.forward * 3f;
		Assert.True(SimUntil(() => p.PlayerHealth < 100f, 5), "the bot's attack hurts");
		Assert.True(bot.BotHealth > 0);
		// Stunned (as a flashbang does) while its attack is under way, it attacks again once the stun wears off.
		bot.StunBot();
		float health = p.PlayerHealth;
		Assert.True(SimUntil(() => p.PlayerHealth < health, 20), "attacks again after the stun");
	}

	[Fact]
	public void Job19_Spectating()
	{
		Round();
		PlayerScript p = Spawn();
		// Standard error is captured while the player dies and the spectator takes over, and
		// restored before the asserts, so any exception logged in that time fails the test.
		TextWriter errors = Console.Error, log = new StringWriter();
		Console.SetError(log);
		Mgr.HurtPlayer(100, p.netId); // a deadly hit, and this round has no self revivals
		bool spectating = SimUntil(() => Mgr.localSpectator != null, 3);
		// Another half second runs before the log is read.
		SimUntil(() => false, 0.5f);
		Console.SetError(errors);
		Assert.True(spectating);
		Assert.DoesNotContain("Exception", log.ToString());
		// The dead player's object is destroyed and the manager drops it.
		Assert.True(p == null && Mgr.localGamePlayer == null);
		Assert.NotEmpty(Get<Text>(Canvas, "SpectatorText").text);
		Input.SetAxis("Mouse X", 2);
		SimUntil(() => false, 0.5f);
		Input.SetAxis("Mouse X", 0);
		Assert.InRange(Mgr.localSpectator.MouseRotation.y, 50, 70); // 30 frames of 2 degrees: the view orbits
	}

	[Fact]
	public void Job20_RoundEndAndRestart()
	{
		Round(); // single player: documents plus, the mode that ends in the cutscene
		Spawn();
		var fx = Object.FindObjectOfType<LocalEffectsScript>();
		// L and F8 are held together, for up to 1 s, until the front doors open.
		Input.SetKey(KeyCode.L, true);
		Input.SetKey(KeyCode.F8, true); // the host's task key: the escape sequence opens the front doors
		Assert.True(SimUntil(() => Get<GameObject>(fx, "entranceDoorsOpen").activeSelf, 1), "front doors open");
		Input.SetKey(KeyCode.F8, false);
		Input.SetKey(KeyCode.L, false);
		Input.SetAxis("Vertical", -1); // out through them into the escape zone
		Assert.True(SimUntil(() => fx.endScene.activeSelf, 10), "escaped into the ending");
		Input.SetAxis("Vertical", 0);
		Assert.True(Mgr.localLobbyPlayer.Escaped && Mgr.PlayerWon);
		GameObject win = Get<GameObject>(Canvas, "WinScreenObj");
		Assert.False(win.activeSelf);
		// 3725 s is 1 h, 2 min and 5 s, shown as "1:02:05".
		Mgr.GameTimer = 3725; // an hour-long match, shown as the HUD timer shows it
		Assert.True(SimUntil(() => win.activeSelf, 55), "win screen after the cutscene");
		Assert.Contains("1:02:05", Get<Text>(Canvas, "winScreenMatchText").text);
		// The return button shows within 11 s of the win screen; using it ends networking and
		// loads the menu.
		Assert.True(SimUntil(() => Get<GameObject>(Canvas, "ReturnToLobbyButton").activeSelf, 11));
		Canvas.SendCmdToReturnToLobby();
		Assert.True(SimUntil(() => Scene == Scenes.Menu && !Net.isNetworkActive, 3), "back to the menu");

		Server relay = Relay();
		// This host uses the real relay, so the restart can be checked in its log.
		LobbyPlayerScript before = HostLobby(relay.Port);
		Mgr.NetworkRestartInterval = 2;
		Canvas.ToggleReady();
		Assert.True(SimUntil(() => Mgr.GameHasStarted, 5), "first round");
		(Mgr.NetworkcurrentGameMode, Mgr.GameTimer) = (NetworkedGameManagerScript.GameMode.LastStand, 75); // a mode without documents
		Mgr.CallRpcShowWinScreen(0);
		Assert.True(Get<GameObject>(Canvas, "WinScreenObj").activeSelf);
		Assert.Contains("0:01:15", Get<Text>(Canvas, "winScreenMatchText").text);
		// A restart replaces the lobby player (before becomes null), and the room, numbered with
		// the default port 28642, is hosted on the relay a second time.
		Assert.True(EngineLoop.RunUntil(() => before == null && LocalLobby() != null && !string.IsNullOrEmpty(LocalLobby().Name) && relay.Count("Room 28642 hosted") == 2, 15), "restarted through the relay");
		Assert.Equal(Scenes.Game, Scene);
		Assert.False(MenuCanvasScript.reconnect);
		// The second round is a real start: ready, the class panel, a new map.
		Canvas.ToggleReady();
		Assert.True(SimUntil(() => Get<GameObject>(Canvas, "classLayout").activeSelf, 3), "class panel");
		Assert.True(SimUntil(() => Mgr.DocumentsAmount > 0, 15), "map generated");
	}

	[Fact]
	public void Job21_PauseMenu()
	{
		Round();
		Spawn();
		var pause = Object.FindObjectOfType<PauseScript>();
		// The harness starts with _isPaused true, and a spawned player clears it; Cancel held for
		// one frame pauses and shows the menu, and Continue resumes.
		Assert.False(PauseScript._isPaused);
		Input.SetButton("Cancel", true);
		EngineLoop.Frame();
		Input.SetButton("Cancel", false);
		Assert.True(PauseScript._isPaused && Get<GameObject>(pause, "pauseMenu").activeSelf);
		pause.Continue();
		Assert.False(PauseScript._isPaused);
		pause.SendInfoAboutAddresses();
		// The host's address text starts with this prompt.
		Assert.StartsWith("Your host IPs for clients:", Get<GameObject>(pause, "publicIPtext").GetComponent<Text>().text);
		pause.DisconnectFromServer();
		Assert.True(SimUntil(() => Scene == Scenes.Menu && !Net.isNetworkActive, 3));
	}

	[Fact]
	public void Job22_Hud()
	{
		Round();
		Spawn();
		EngineLoop.Frame();
		// 100 health shows as "100"; a hint then clears within 5 s.
		Assert.Equal("100", Get<Text>(Canvas, "healthText").text);
		Canvas.Hint("Run");
		Text hint = Get<Text>(Canvas, "PlayerHintText");
		Assert.Equal("Run", hint.text);
		Assert.True(SimUntil(() => hint.text == "", 5));
		Mgr.GameTimer = 3725;
		// 3725 s shows as 1:02:05.
		Canvas.UpdateTimerText();
		Assert.Equal("1:02:05", Get<Text>(Canvas, "GameTimerText").text);
		for (int i = 0; i < 6; i++) Canvas.AddMessageFromHeadquaters("hqmessages/tasks", 1);
		// After six messages the text holds four "~~~" separators, counted as pieces minus one.
		Assert.Equal(4, Get<Text>(Canvas, "hqMsgs").text.Split("~~~").Length - 1);
	}
}
