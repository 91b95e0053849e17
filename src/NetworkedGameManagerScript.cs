/*
 * Keeps one persistent, networked game manager that carries lobby settings into a round and then
 * drives that round's timeline. Host menu values go through ApplySettings and CmdApplySettings
 * into synchronized fields; the Network* setters mark them dirty, and OnSerialize and
 * OnDeserialize copy them to clients in a fixed bit order. When the game scene loads,
 * OnGameSceneLoaded seeds the shared random numbers, starts room generation, and starts a
 * once-per-second GameTimerTick coroutine on every machine. Each game mode's branch of that
 * coroutine raises escape, explosion, elevator or infection events. Document pickups, escapes and
 * deaths feed AddDocument and PlayersStateUpdate, which decide win or defeat, and ResetGameVars
 * clears round state by hand because the object survives scene loads.
 */
using Mirror;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Timers;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
public class NetworkedGameManagerScript : NetworkBehaviour
{
	/// <summary>
	/// Singleton set in Awake. Any later instance destroys its own GameObject, so every static
	/// access reaches the first instance created.
	/// </summary>
	public static NetworkedGameManagerScript _instance;

	public LobbyPlayerScript localLobbyPlayer;

	public PlayerScript localGamePlayer;

	public PlayerSpectatorScript localSpectator;

	public List<GameObject> registeredItems;

	[SyncVar]
	public bool GameHasStarted;

	/// <summary>
	/// Seed for the server's System.Random in OnGameSceneLoaded. It stays -1 until CmdApplySettings
	/// writes a value, so a round started without applied settings uses -1 as its seed.
	/// </summary>
	[SyncVar(hook = "OnRandomGenSeedChange")]
	public int RandomGenerationSeed = -1;

	public string localPlayerName;

	public int localPlayerScores;

	public bool PlayerWon;

	/// <summary>
	/// Local to each machine and not synchronized. RpcPlayersAreReady sets it to 3, 2 or 0, and
	/// ResetGameVars sets it to 2.
	/// </summary>
	[HideInInspector]
	public int CoopLivesLeft = 3;

	[HideInInspector]
	public Vector3 savedCamRot;

	public GameObject SpectatorPlayerPrefab;

	/// <summary>
	/// Selects the branch GameTimerTick runs each second and which HQ messages and end screens
	/// appear. CmdApplySettings casts it from an int, so the enum's member order must match the
	/// values the menu sends.
	/// </summary>
	[SyncVar(hook = "OnGameModeChanged")]
	public GameMode currentGameMode;

	[SyncVar(hook = "OnGameModificatorSyncChanged")]
	public GameModificator gamemod;

	private bool RandomGenDataTaken;

	/// <summary>
	/// Holds 512 values that the server fills in OnGameSceneLoaded from RandomGenerationSeed.
	/// Because it is a sync list, clients receive the same sequence.
	/// </summary>
	public SyncListInt RandomGenNumbers = new SyncListInt();

	/// <summary>
	/// Second counter advanced by GameTimerTick on every machine. The server overwrites the
	/// clients' copies through RpcUpdateClientsTimer whenever its value is a multiple of 10, which
	/// corrects drift at those points.
	/// </summary>
	public int GameTimer;

	[SyncVar]
	public int CorruptionMultiplier = 1;

	/// <summary>
	/// Counted locally by SetDocumentsAmount from the generated map and not synchronized.
	/// AddDocument compares DocumentsCollected against it.
	/// </summary>
	[HideInInspector]
	public int DocumentsAmount;

	/// <summary>
	/// Document count at which AddDocument sends the generator RPC, once per round.
	/// SetDocumentsAmount picks it at random.
	/// </summary>
	private int Documents_generator_trigger;

	[SyncVar(hook = "OnDocumentsCollectedChange")]
	public int DocumentsCollected;

	private bool doc_first_time_grab;

	/// <summary>
	/// Seconds between infection attempts in the document modes. GameTimerTick skips infection when
	/// this is 0 or below, which also keeps its modulo from dividing by zero.
	/// </summary>
	[SyncVar]
	public int InfectionInterval = 180;

	/// <summary>
	/// A value of -5 makes EndGame stop hosting instead of scheduling a restart. CmdApplySettings
	/// stores -5 when the menu sends 14.
	/// </summary>
	[SyncVar]
	public int RestartInterval;

	/// <summary>
	/// Stored from the menu value, with 0 mapped to -5 and 26 mapped to 200.
	/// </summary>
	[SyncVar]
	public int DocsAmount;

	/// <summary>
	/// CmdApplySettings copies it into forceStartServerTimer. A value of -255, stored when the menu
	/// sends 29, leaves the force-start countdown off.
	/// </summary>
	[SyncVar]
	public int ForceStartInterval;

	/// <summary>
	/// Four class toggles in the order ApplySettings packs them: Recon, Force, Medic, SpecOp. All
	/// start enabled.
	/// </summary>
	public SyncListBool ClassInfo = new SyncListBool
	{
		true,
		true,
		true,
		true
	};

	/// <summary>
	/// Seven perk toggles in ApplySettings' order: Cat, Dog, Hare, Fox, Mouse, Raccoon, Hazard. All
	/// start enabled.
	/// </summary>
	public SyncListBool PerkInfo = new SyncListBool
	{
		true,
		true,
		true,
		true,
		true,
		true,
		true
	};

	[SyncVar]
	public bool FriendlyFire;

	[SyncVar]
	public bool BotMonsters;

	[SyncVar]
	public bool RandomClass;

	[SyncVar]
	public bool RandomChar;

	[SyncVar]
	public bool RandomSpawns;

	[SyncVar]
	public bool RandomItems;

	[SyncVar]
	public bool GameModificators;

	[SyncVar]
	public bool VoiceChat;

	[SyncVar]
	public bool PlayerInfection;

	[SyncVar]
	public bool SelfRevivals;

	[SyncVar]
	public bool Deployments;

	[SyncVar]
	public bool SessionGame;

	/// <summary>
	/// Its hook writes the text into the server-settings menu on every machine.
	/// </summary>
	[SyncVar(hook = "OnMessageOfTheDayChanged")]
	public string MessageOfTheDay = "No MOTD.";

	[SyncVar]
	public int MapSize = 32;

	/// <summary>
	/// Force-start countdown in seconds, run by Update on the server. -255 is the off value Update
	/// checks for. GameTimerTick and ResetGameVars set it back to -255, so the countdown stops once
	/// a round's timer runs.
	/// </summary>
	private float forceStartServerTimer = -255f;

	/// <summary>
	/// Makes Update call StartGame only once per countdown.
	/// </summary>
	private bool forceStartInit;

	private bool serverDoorsBoolean;

	/// <summary>
	/// Phase of the DemoSquad and Hardcore timelines in GameTimerTick. DemoSquad uses phases 0 and
	/// 1; Hardcore goes through 0 to 3. ResetGameVars sets it back to 0.
	/// </summary>
	private int gamePhase;

	/// <summary>
	/// While true, the DemoSquad countdown stops decrementing. GameTimerTick also sets it after the
	/// explosion, so the blast happens only once.
	/// </summary>
	public bool ds_defused;

	private BotManagerScript botmgr;

	/// <summary>
	/// Guards that let the escape-sequence RPC be sent at most once per round, whichever path
	/// reaches it first. ResetGameVars clears it.
	/// </summary>
	private bool escapeSequenceRpcSent;

	/// <summary>
	/// Once-per-round guard for the generator RPC in AddDocument.
	/// </summary>
	private bool generatorRpcSent;

	private bool timerStarted;

	private Coroutine discoPenumbraCoroutine;

	/// <summary>
	/// Number of players who have escaped this round. PlayersStateUpdate compares it with the alive
	/// count.
	/// </summary>
	private int savedPlayers;

	public int uniquePlayerId;

	private string playerList;

	/// <summary>
	/// Sent as its int value through the gamemod SyncVar, so reordering the members changes what
	/// clients apply.
	/// </summary>
	public enum GameModificator
	{
		Nothing,
		Penumbra,
		LightsOut,
		NoStun,
		NoHeal,
		FastPlayers,
		GodModeMonsters,
		InvisibleMonsters,
		DoorsOpened,
		DoorsClosed,
		DiscoPenumbra,
		RandomKill,
		Mist,
		Undertow,
		LightenUp
	}

	/// <summary>
	/// Cast from the menu's int in CmdApplySettings and sent as an int. Member order must stay
	/// aligned with the values the menu sends as selectedGamemode.
	/// </summary>
	public enum GameMode
	{
		DocumentFetch,
		DocumentFetchPlus,
		LastStand,
		DemoSquad,
		Hardcore
	}

	/// <summary>
	/// Registers the three sync lists with the base behaviour, so their changes are tracked and
	/// serialized along with the SyncVars.
	/// </summary>
	public NetworkedGameManagerScript()
	{
		InitSyncObject(RandomGenNumbers);
		InitSyncObject(ClassInfo);
		InitSyncObject(PerkInfo);
	}

	/// <summary>
	/// Hook for RandomGenerationSeed. On a client it stores the received value through the
	/// property; on the server it does nothing, because the server set the value itself.
	/// </summary>
	private void OnRandomGenSeedChange(int change)
	{
		if (!base.isServer)
		{
			NetworkRandomGenerationSeed = change;
		}
	}

	/// <summary>
	/// Same write-back pattern as the seed hook, applied to the game mode.
	/// </summary>
	private void OnGameModeChanged(GameMode change)
	{
		if (!base.isServer)
		{
			NetworkcurrentGameMode = change;
		}
	}

	/// <summary>
	/// Applies a modificator's effects on this machine. Any running disco loop is stopped first, so
	/// at most one runs. Then ambient light, fog colour or fog end distance is set for the matching
	/// modes, every player re-checks the modificator, and the bot manager reference is refreshed.
	/// </summary>
	private void OnGameModificatorSyncChanged(GameModificator change)
	{
		if (!base.isServer)
		{
			Networkgamemod = change;
		}
		if (discoPenumbraCoroutine != null)
		{
			StopCoroutine(discoPenumbraCoroutine);
		}
		switch (change)
		{
		case GameModificator.Penumbra:
			RenderSettings.ambientLight = new Color(0f, 0f, 0.7f);
			break;
		case GameModificator.DiscoPenumbra:
			// Keeps the coroutine handle so the next modificator change can stop the loop.
			discoPenumbraCoroutine = StartCoroutine(DiscoPenumbra());
			break;
		case GameModificator.Mist:
			RenderSettings.fogColor = Color.white;
			break;
		case GameModificator.Undertow:
			RenderSettings.fogEndDistance = 18f;
			break;
		}
		PlayerScript[] players = UnityEngine.Object.FindObjectsOfType<PlayerScript>();
		foreach (PlayerScript player in players)
		{
			player.CheckGameMod();
		}
		botmgr = UnityEngine.Object.FindObjectOfType<BotManagerScript>();
	}

	/// <summary>
	/// Endless loop that sets ambient light to a random colour every 0.7 s, with each channel
	/// between 0 and 0.66. It runs until OnGameModificatorSyncChanged stops it.
	/// </summary>
	private IEnumerator DiscoPenumbra()
	{
		while (true)
		{
			RenderSettings.ambientLight = new Color(UnityEngine.Random.Range(0f, 0.66f), UnityEngine.Random.Range(0f, 0.66f), UnityEngine.Random.Range(0f, 0.66f));
			yield return new WaitForSeconds(0.7f);
		}
	}

	/// <summary>
	/// Server-only start of a round. GameHasStarted makes any second call do nothing. The numbers
	/// are filled before room generation starts. The server starts its timer coroutine directly,
	/// and RpcStartTimer starts it on pure clients.
	/// </summary>
	public void OnGameSceneLoaded()
	{
		if (base.isServer && !GameHasStarted)
		{
			NetworkGameHasStarted = true;
			// The same seed always yields the same 512 numbers, so a fixed map seed reproduces the
			// sequence.
			System.Random random = new System.Random(RandomGenerationSeed);
			RandomGenNumbers.Clear();
			// Random.Next(0, 255) excludes its upper bound, so every stored value is between 0 and
			// 254.
			for (int i = 0; i < 512; i++)
			{
				RandomGenNumbers.Add((byte)random.Next(0, 255));
			}
			RandomRoomGenerationScript.inst.StartRandomGeneration();
			CallRpcGenerationDone();
			StartCoroutine(GameTimerTick());
			CallRpcStartTimer();
			// Sends the starting timer value so clients begin counting from the server's number.
			CallRpcUpdateClientsTimer(GameTimer);
		}
	}

	/// <summary>
	/// Skips the server because OnGameSceneLoaded already started its coroutine there. Without the
	/// check, a host would run two coroutines and tick twice per second.
	/// </summary>
	[ClientRpc]
	private void RpcStartTimer()
	{
		if (!base.isServer)
		{
			StartCoroutine(GameTimerTick());
		}
	}

	/// <summary>
	/// Picks the HQ task message index by mode: 3 for LastStand, 4 for DemoSquad, 5 for Hardcore,
	/// and 1 for both document modes.
	/// </summary>
	[ClientRpc]
	private void RpcGenerationDone()
	{
		switch (currentGameMode)
		{
		case GameMode.LastStand:
			GameCanvasScript._instance.AddMessageFromHeadquaters("hqmessages/tasks", 3);
			break;
		case GameMode.DemoSquad:
			GameCanvasScript._instance.AddMessageFromHeadquaters("hqmessages/tasks", 4);
			break;
		case GameMode.Hardcore:
			GameCanvasScript._instance.AddMessageFromHeadquaters("hqmessages/tasks", 5);
			break;
		default:
			GameCanvasScript._instance.AddMessageFromHeadquaters("hqmessages/tasks", 1);
			break;
		}
	}

	/// <summary>
	/// Server-only. Calls InteractWithDoor on every door whose health is not positive infinity;
	/// doors with infinite health are left as they are.
	/// </summary>
	public void HardcoreModeOpenDoors()
	{
		if (base.isServer)
		{
			DoorScript[] doors = UnityEngine.Object.FindObjectsOfType<DoorScript>();
			foreach (DoorScript doorScript in doors)
			{
				if (doorScript.DoorHealth != float.PositiveInfinity)
				{
					doorScript.InteractWithDoor();
				}
			}
		}
	}

	/// <summary>
	/// Ignores 0, which is the value ResetGameVars writes, so a reset does not trigger the
	/// documents music check. Any other count makes the local effects re-check the music, if that
	/// object exists, and clients store the value.
	/// </summary>
	private void OnDocumentsCollectedChange(int change)
	{
		if (change != 0)
		{
			if (!doc_first_time_grab)
			{
				doc_first_time_grab = true;
			}
			UnityEngine.Object.FindObjectOfType<LocalEffectsScript>()?.g_checkdocsmusic();
			if (!base.isServer)
			{
				NetworkDocumentsCollected = change;
			}
		}
	}

	/// <summary>
	/// Writes the synced message into the menu's MOTD text on every machine. On clients it also
	/// stores the value through the property.
	/// </summary>
	private void OnMessageOfTheDayChanged(string change)
	{
		if (!base.isServer)
		{
			NetworkMessageOfTheDay = change;
		}
		MenuCanvasServerSettingsScript.inst.motd.text = change;
	}

	/// <summary>
	/// Gathers lobby settings and sends them through CallCmdApplySettings. Multiplayer reads them
	/// from the server-settings menu. Singleplayer uses fixed values, such as infection 90, restart
	/// 14 and force start 29 (which CmdApplySettings turns into the -5 and -255 off values), plus a
	/// random seed from 0 to 999999998.
	/// </summary>
	public void ApplySettings()
	{
		if (!SettingsManagerScript.Singleplayer)
		{
			MenuCanvasServerSettingsScript menuCanvasServerSettingsScript = UnityEngine.Object.FindObjectOfType<MenuCanvasServerSettingsScript>();
			// The order here defines the order of ClassInfo on every machine; charInfo below does
			// the same for PerkInfo.
			bool[] classInfo = new bool[4]
			{
				menuCanvasServerSettingsScript.Recon.isOn,
				menuCanvasServerSettingsScript.Force.isOn,
				menuCanvasServerSettingsScript.Medic.isOn,
				menuCanvasServerSettingsScript.SpecOp.isOn
			};
			bool[] charInfo = new bool[7]
			{
				menuCanvasServerSettingsScript.CatPerk.isOn,
				menuCanvasServerSettingsScript.DogPerk.isOn,
				menuCanvasServerSettingsScript.HarePerk.isOn,
				menuCanvasServerSettingsScript.FoxPerk.isOn,
				menuCanvasServerSettingsScript.MousePerk.isOn,
				menuCanvasServerSettingsScript.RaccoonPerk.isOn,
				menuCanvasServerSettingsScript.HazardPerk.isOn
			};
			// If the seed text is not a valid int, TryParse leaves seed at 0 and 0 is sent.
			int.TryParse(menuCanvasServerSettingsScript.mapSeed.text, out var seed);
			CallCmdApplySettings((int)menuCanvasServerSettingsScript.interval.value, classInfo, charInfo, menuCanvasServerSettingsScript.FriendlyFire.isOn, menuCanvasServerSettingsScript.BotMonsters.isOn, menuCanvasServerSettingsScript.RandomClass.isOn, menuCanvasServerSettingsScript.RandomCharacter.isOn, menuCanvasServerSettingsScript.Gamemods.isOn, menuCanvasServerSettingsScript.VoiceChat.isOn, menuCanvasServerSettingsScript.PlayerInfection.isOn, menuCanvasServerSettingsScript.SelfRevivals.isOn, menuCanvasServerSettingsScript.Deployments.isOn, seed, menuCanvasServerSettingsScript.messageOfTheDay.text, menuCanvasServerSettingsScript.SessionGame.isOn, (int)menuCanvasServerSettingsScript.mapSize.value, (int)menuCanvasServerSettingsScript.restart.value, menuCanvasServerSettingsScript.RandomItems.isOn, menuCanvasServerSettingsScript.RandomSpawns.isOn, (int)menuCanvasServerSettingsScript.docsAmnt.value, (int)menuCanvasServerSettingsScript.forceStart.value, menuCanvasServerSettingsScript.selectedGamemode);
		}
		else
		{
			_instance.CallCmdApplySettings(90, new bool[4] { true, true, true, true }, new bool[7] { true, true, true, true, true, true, true }, ffire: false, botmonsters: true, randomclass: false, randomperks: false, SettingsManagerScript.SP_gamemods, voicechat: false, playerinf: false, SettingsManagerScript.SP_revivals, deployments: false, UnityEngine.Random.Range(0, 999999999), "", session: true, SettingsManagerScript.SP_mapSize, 14, SettingsManagerScript.SP_randItems, SettingsManagerScript.SP_randSpawns, SettingsManagerScript.SP_docsAmount, 29, SettingsManagerScript.SP_gamemode);
		}
	}

	/// <summary>
	/// Runs on the server, called directly on a host or from a client's message. Raw menu values
	/// become stored ones: restart 14 becomes -5; docs 0 becomes -5 and docs 26 becomes 200; force
	/// start 29 becomes -255. Other values pass through unchanged, so restart 30 stays 30.
	/// </summary>
	[Command]
	public void CmdApplySettings(int inf, bool[] classInfo, bool[] charInfo, bool ffire, bool botmonsters, bool randomclass, bool randomperks, bool gamemods, bool voicechat, bool playerinf, bool revivals, bool deployments, int seed, string motd, bool session, int mapsize, int restart, bool randominv, bool randomspawn, int docsAmnt, int forceStart, int gamemode)
	{
		NetworkInfectionInterval = inf;
		NetworkRestartInterval = ((restart == 14) ? (-5) : restart);
		NetworkDocsAmount = ((docsAmnt != 0) ? ((docsAmnt == 26) ? 200 : docsAmnt) : (-5));
		NetworkForceStartInterval = ((forceStart == 29) ? (-255) : forceStart);
		// Restarts the server's force-start countdown immediately with the new interval. -255
		// keeps it off in Update.
		forceStartServerTimer = ForceStartInterval;
		// Copies only up to the shorter of the two lengths. A shorter array leaves the remaining
		// flags as they were, and extra entries are ignored.
		if (classInfo != null)
		{
			for (int i = 0; i < ClassInfo.Count && i < classInfo.Length; i++)
			{
				ClassInfo[i] = classInfo[i];
			}
		}
		if (charInfo != null)
		{
			for (int j = 0; j < PerkInfo.Count && j < charInfo.Length; j++)
			{
				PerkInfo[j] = charInfo[j];
			}
		}
		NetworkFriendlyFire = ffire;
		NetworkBotMonsters = botmonsters;
		NetworkDeployments = deployments;
		NetworkRandomClass = randomclass;
		NetworkRandomChar = randomperks;
		NetworkRandomItems = randominv;
		NetworkRandomSpawns = randomspawn;
		NetworkGameModificators = gamemods;
		NetworkVoiceChat = voicechat;
		NetworkPlayerInfection = playerinf;
		NetworkSelfRevivals = revivals;
		NetworkSessionGame = session;
		NetworkRandomGenerationSeed = seed;
		NetworkMessageOfTheDay = motd;
		NetworkMapSize = mapsize;
		NetworkcurrentGameMode = (GameMode)gamemode;
		// Clients refresh their settings display. All ready states are then cleared, so players
		// must ready up again under the new settings.
		CallRpcUpdatePlayersServerSettings();
		LobbyNetworkManagerScript._instance.PlayersReadyClear();
	}

	[ClientRpc]
	private void RpcUpdatePlayersServerSettings()
	{
		UnityEngine.Object.FindObjectOfType<MenuCanvasServerSettingsScript>().UpdateSettings();
	}

	/// <summary>
	/// Ends the DemoSquad countdown, because GameTimerTick stops decrementing. Clients get the
	/// task-complete message and the escape sequence. Setting the flag blocks later escape RPCs
	/// from AddDocument and map completion.
	/// </summary>
	public void DS_DefuseCharge()
	{
		ds_defused = true;
		CallRpcDefaultTaskCompleteMessage();
		CallRpcEscapeSequence();
		escapeSequenceRpcSent = true;
	}

	[ClientRpc]
	private void RpcDefaultTaskCompleteMessage()
	{
		GameCanvasScript._instance.AddMessageFromHeadquaters("hqmessages/tasks", 6);
	}

	/// <summary>
	/// Shows the white panel and plays the explosion sound on each machine. Player health is set
	/// separately by the server in GameTimerTick.
	/// </summary>
	[ClientRpc]
	private void RpcDemoSquadExplode()
	{
		GameCanvasScript._instance.ds_whitePanel.SetActive(value: true);
		UnityEngine.Object.FindObjectOfType<LocalEffectsScript>().DS_playExplodeSound();
	}

	/// <summary>
	/// Once-per-second loop on the server and on each client, using real time so it ignores
	/// timeScale. Clients repeat the countdown so their display moves between syncs; actions that
	/// change shared state are guarded by isServer. It never exits, and on entry it turns the
	/// force-start countdown off.
	/// </summary>
	public IEnumerator GameTimerTick()
	{
		forceStartServerTimer = -255f;
		while (true)
		{
			switch (currentGameMode)
			{
			// DemoSquad counts down. At 0 in phase 0, the timer restarts at 300 for phase 1. If
			// phase 1 reaches 0 before defusal, the server sends the explosion and sets every
			// player's health to -50. Setting ds_defused afterwards keeps the timer at 0 and
			// prevents a repeat.
			case GameMode.DemoSquad:
				if (!ds_defused)
				{
					GameTimer--;
				}
				if (GameTimer <= 0 && gamePhase == 0)
				{
					gamePhase = 1;
					GameTimer = 300;
				}
				if (GameTimer <= 0 && gamePhase == 1)
				{
					if (base.isServer && !ds_defused)
					{
						CallRpcDemoSquadExplode();
						PlayerScript[] players = UnityEngine.Object.FindObjectsOfType<PlayerScript>();
						foreach (PlayerScript playerScript in players)
						{
							playerScript.NetworkPlayerHealth = -50f;
						}
					}
					ds_defused = true;
				}
				GameCanvasScript._instance?.UpdateTimerText();
				break;
			// Hardcore timeline: phase 0 counts down to 0. Phase 1 runs 60 s with elevators open.
			// Phase 2 runs 180 s, starting after doors below clearance 6 take 2000 damage. Phase 3
			// closes the elevators, sends the task-complete message and escape sequence, and holds
			// the timer at 0.
			case GameMode.Hardcore:
				if (gamePhase != 3)
				{
					GameTimer--;
				}
				if (GameTimer <= 0 && gamePhase == 0)
				{
					gamePhase = 1;
					GameTimer = 60;
					if (base.isServer)
					{
						CallRpcHardcoreOpenElevators(state: true);
					}
					// Runs locally on whichever machine reaches it, in addition to the RPC the
					// server sends.
					UnityEngine.Object.FindObjectOfType<LocalEffectsScript>().SetElevatorDoors(state: true);
				}
				if (GameTimer <= 0 && gamePhase == 1)
				{
					gamePhase = 2;
					GameTimer = 180;
					if (base.isServer)
					{
						DoorScript[] doors = UnityEngine.Object.FindObjectsOfType<DoorScript>();
						foreach (DoorScript doorScript in doors)
						{
							if (doorScript.ClearanceLevel < 6)
							{
								doorScript.HurtDoor(2000f);
							}
						}
						// OnDocumentsAdd is called 12 times in a row on the bot manager.
						for (int j = 0; j < 12; j++)
						{
							UnityEngine.Object.FindObjectOfType<BotManagerScript>().OnDocumentsAdd();
						}
					}
				}
				if (GameTimer <= 0 && gamePhase == 2)
				{
					gamePhase = 3;
					GameTimer = 0;
					UnityEngine.Object.FindObjectOfType<LocalEffectsScript>().SetElevatorDoors(state: false);
					if (base.isServer)
					{
						CallRpcHardcoreOpenElevators(state: false);
						CallRpcDefaultTaskCompleteMessage();
						CallRpcEscapeSequence();
						escapeSequenceRpcSent = true;
					}
				}
				GameCanvasScript._instance?.UpdateTimerText();
				break;
			// LastStand has no timer logic here; its ending comes from PlayersStateUpdate.
			case GameMode.LastStand:
				break;
			// Document modes: the timer counts up only once at least one document is collected.
			// Infection starts on the server when the timer is a nonzero multiple of
			// InfectionInterval, infection is on, and more than one player is uncorrupted. With an
			// interval of 180, that is at 180, 360 and 540 s.
			default:
				if (DocumentsCollected > 0)
				{
					GameTimer++;
					GameCanvasScript._instance?.UpdateTimerText();
				}
				if (InfectionInterval > 0 && GameTimer % InfectionInterval == 0 && base.isServer && GameTimer != 0 && PlayerInfection && GetAlivePlayers().Length > 1)
				{
					StartCoroutine(CorruptCoroutine());
				}
				break;
			}
			// The server pushes its value at every multiple of 10. A timer held at 0 (before the
			// first document, or in Hardcore phase 3) is therefore sent every second.
			if (GameTimer % 10 == 0 && base.isServer)
			{
				CallRpcUpdateClientsTimer(GameTimer);
			}
			yield return new WaitForSecondsRealtime(1f);
		}
	}

	[ClientRpc]
	private void RpcHardcoreOpenElevators(bool state)
	{
		UnityEngine.Object.FindObjectOfType<LocalEffectsScript>().SetElevatorDoors(state);
	}

	/// <summary>
	/// Returns every player not marked Corrupted, or the empty array when there are no players. Its
	/// length serves as the alive count for CorruptCoroutine, GameTimerTick and PlayersStateUpdate.
	/// </summary>
	public PlayerScript[] GetAlivePlayers()
	{
		PlayerScript[] players = UnityEngine.Object.FindObjectsOfType<PlayerScript>();
		if (players.Length == 0)
		{
			return players;
		}
		List<PlayerScript> alivePlayers = new List<PlayerScript>();
		foreach (PlayerScript playerScript in players)
		{
			if (!playerScript.Corrupted)
			{
				alivePlayers.Add(playerScript);
			}
		}
		return alivePlayers.ToArray();
	}

	/// <summary>
	/// Applies only in the two document modes. After adding one document, it sends a follow-up
	/// message 1 s later unless all documents are found, notifies bots if they are on, and fires
	/// the escape sequence and generator once each threshold is met. With 12 documents, escape
	/// fires at 8, because 12 × 0.7 = 8.4 truncates to 8.
	/// </summary>
	public void AddDocument()
	{
		if (currentGameMode != GameMode.DocumentFetch && currentGameMode != GameMode.DocumentFetchPlus)
		{
			return;
		}
		NetworkDocumentsCollected = DocumentsCollected + 1;
		if (DocumentsCollected < DocumentsAmount)
		{
			// Invoke finds the method by name, so renaming InvokeDocumentMsg breaks this call
			// without an error.
			Invoke("InvokeDocumentMsg", 1f);
		}
		else
		{
			CallRpcSendHQMessage("hqmessages/donezo", -1);
		}
		if (BotMonsters)
		{
			UnityEngine.Object.FindObjectOfType<BotManagerScript>().OnDocumentsAdd();
		}
		if (DocumentsCollected >= (int)(DocumentsAmount * 0.7f) && !escapeSequenceRpcSent)
		{
			CallRpcEscapeSequence();
			escapeSequenceRpcSent = true;
		}
		if (DocumentsCollected >= Documents_generator_trigger && !generatorRpcSent)
		{
			CallRpcGeneratorStart();
			generatorRpcSent = true;
		}
	}

	private void InvokeDocumentMsg()
	{
		CallRpcSendHQMessage("hqmessages/foldersfound", -1);
	}

	/// <summary>
	/// Sends the escape sequence to everyone. Update sends this command on the F8 plus L key
	/// combination.
	/// </summary>
	[Command]
	private void CmdSendTaskDebug()
	{
		CallRpcEscapeSequence();
	}

	/// <summary>
	/// Opens the front doors and disables the generator on this machine, then shows the
	/// document-mode escape message or the general one.
	/// </summary>
	[ClientRpc]
	private void RpcEscapeSequence()
	{
		UnityEngine.Object.FindObjectOfType<LocalEffectsScript>().esc_openfrontdoors();
		UnityEngine.Object.FindObjectOfType<LocalEffectsScript>().esc_disablegenerator();
		if (currentGameMode == GameMode.DocumentFetch || currentGameMode == GameMode.DocumentFetchPlus)
		{
			GameCanvasScript._instance.AddMessageFromHeadquaters("hqmessages/foldersenough", -1);
		}
		else
		{
			GameCanvasScript._instance.AddMessageFromHeadquaters("hqmessages/getout", -1);
		}
	}

	private void GeneratorStartLetThereBeLight()
	{
		UnityEngine.Object.FindObjectOfType<LocalEffectsScript>().GeneratorActivateLights();
	}

	/// <summary>
	/// Counts uncorrupted players 0.5 s after being called. With zero alive, everyone sees the
	/// defeat screen (id 1) and the round ends 10 s later. Otherwise, if escaped players reach the
	/// alive count (for example 2 escaped and 2 alive), the round is won. The win screen and
	/// delayed end are used, except in DocumentFetchPlus, which shows the ending scene instead.
	/// </summary>
	private IEnumerator PlayersStateUpdate(bool alert)
	{
		yield return new WaitForSeconds(0.5f);
		Debug.Log("PlayerCheck");
		int aliveCount = GetAlivePlayers().Length;
		if (alert)
		{
			CallRpcUpdatePlayerList(aliveCount);
		}
		Debug.Log("Debug - alive players left: " + aliveCount);
		if (aliveCount <= 0)
		{
			CallRpcDebugGameIsEnding();
			CallRpcShowWinScreen(1);
			StartCoroutine(EndGameDelayCoroutine());
		}
		else if (savedPlayers >= aliveCount)
		{
			CallRpcDebugGameIsEnding();
			if (currentGameMode != GameMode.DocumentFetchPlus)
			{
				CallRpcShowWinScreen(0);
				StartCoroutine(EndGameDelayCoroutine());
			}
			else
			{
				CallRpcShowEndingScene();
			}
		}
		// Checked on its own after the outcome above: in LastStand, exactly one remaining player
		// triggers the escape sequence.
		if (aliveCount == 1 && currentGameMode == GameMode.LastStand)
		{
			CallRpcEscapeSequence();
		}
	}

	/// <summary>
	/// Disables every AudioSource in the scene, shows the ending-scene object and turns chat off.
	/// </summary>
	[ClientRpc]
	private void RpcShowEndingScene()
	{
		AudioSource[] audioSources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
		for (int i = 0; i < audioSources.Length; i++)
		{
			audioSources[i].enabled = false;
		}
		UnityEngine.Object.FindObjectOfType<LocalEffectsScript>().endScene.SetActive(value: true);
		GameCanvasScript._instance.DisableChat();
	}

	/// <summary>
	/// Entry point for re-checking the round state. When alert is true, the alive count is also
	/// sent to clients.
	/// </summary>
	public void CallUpdatePlayerList(bool alert)
	{
		StartCoroutine(PlayersStateUpdate(alert));
	}

	[ClientRpc]
	private void RpcDebugGameIsEnding()
	{
		Debug.Log("end sequence");
	}

	/// <summary>
	/// Counts one more escaped player and re-checks the round without sending the count.
	/// </summary>
	public void CheckSurvivedPlayers()
	{
		savedPlayers++;
		CallUpdatePlayerList(alert: false);
	}

	[ClientRpc]
	private void RpcCueCorruptMusic()
	{
		GameCanvasScript._instance.CueCorruptMusic();
	}

	/// <summary>
	/// Looks up a spawned network object by id and subtracts health from its PlayerScript, its
	/// BotScript, or both, through their synced setters. A negative argument raises health.
	/// </summary>
	public void HurtPlayer(float health, uint player)
	{
		GameObject target = NetworkIdentity.spawned[player].gameObject;
		if ((bool)target.GetComponent<PlayerScript>())
		{
			PlayerScript playerScript = target.GetComponent<PlayerScript>();
			playerScript.NetworkPlayerHealth = playerScript.PlayerHealth - health;
		}
		if ((bool)target.GetComponent<BotScript>())
		{
			BotScript botScript = target.GetComponent<BotScript>();
			botScript.NetworkBotHealth = botScript.BotHealth - health;
		}
	}

	/// <summary>
	/// Cues the corruption music everywhere and waits 42 s of real time. If more than one
	/// uncorrupted player is still alive, it picks one at random. Integer Random.Range excludes its
	/// maximum, so the index is always within the array.
	/// </summary>
	private IEnumerator CorruptCoroutine()
	{
		CallRpcCueCorruptMusic();
		yield return new WaitForSecondsRealtime(42f);
		PlayerScript[] alivePlayers = GetAlivePlayers();
		if (alivePlayers.Length > 1)
		{
			int victimIndex = UnityEngine.Random.Range(0, alivePlayers.Length);
			SuccumbPlayerToTheCure(alivePlayers[victimIndex]);
		}
	}

	[ClientRpc]
	private void RpcResetGameVars()
	{
		ResetGameVars();
	}

	/// <summary>
	/// Clears per-round state on this machine, which is needed because the object survives scene
	/// loads. Some reset values differ from the field defaults: lives become 2, and the corruption
	/// multiplier becomes 0 although the field starts at 1.
	/// </summary>
	public void ResetGameVars()
	{
		GameTimer = 0;
		NetworkDocumentsCollected = 0;
		CoopLivesLeft = 2;
		savedPlayers = 0;
		NetworkCorruptionMultiplier = 0;
		timerStarted = false;
		escapeSequenceRpcSent = false;
		generatorRpcSent = false;
		serverDoorsBoolean = false;
		gamePhase = 0;
		// On a host, setting this through the property also runs the modificator hook, which stops
		// any disco loop.
		Networkgamemod = GameModificator.Nothing;
		RandomGenDataTaken = false;
		forceStartInit = false;
		forceStartServerTimer = -255f;
		Debug.Log("GAME VARS RESETED!!");
	}

	/// <summary>
	/// The server resets its own state first, then every client resets through RpcResetGameVars.
	/// </summary>
	public void ServerResetGameVars()
	{
		ResetGameVars();
		CallRpcResetGameVars();
	}

	/// <summary>
	/// Raises the shared corruption multiplier by one and sets the player's health to -90 through
	/// the synced setter.
	/// </summary>
	public void SuccumbPlayerToTheCure(PlayerScript player)
	{
		NetworkCorruptionMultiplier = CorruptionMultiplier + 1;
		player.NetworkPlayerHealth = -90f;
	}

	/// <summary>
	/// On the server, schedules a delayed restart unless RestartInterval is -5, in which case it
	/// stops hosting. Clients always call StopHost.
	/// </summary>
	public void EndGame()
	{
		Debug.Log("GAME IS ENDING VOID CALLED!");
		if (base.isServer)
		{
			if (RestartInterval != -5)
			{
				SettingsManagerScript._instance.RestartServerDelay();
			}
			else
			{
				LobbyNetworkManagerScript._instance.StopHost();
			}
		}
		else
		{
			LobbyNetworkManagerScript._instance.StopHost();
		}
	}

	/// <summary>
	/// Instantiates the spectator prefab from Resources at pos and makes it the connection's player
	/// object in place of the previous one.
	/// </summary>
	public void CreateSpectatorPlayer(Vector3 pos, NetworkConnection conn)
	{
		GameObject player = UnityEngine.Object.Instantiate(Resources.Load("PlayerSpectatorInstance"), pos, Quaternion.Euler(Vector3.zero)) as GameObject;
		NetworkServer.ReplacePlayerForConnection(conn, player);
	}

	/// <summary>
	/// Vector3.zero means no position was given. Without infection, a normal player spawns at pos
	/// or at a network start position. With infection, the monster prefab spawns at pos or at a
	/// random RandomSpawnInstanceScript point, and its health is set to HealthDelta, which the
	/// first branch does not use.
	/// </summary>
	public void CreateGamePlayer(Vector3 pos, float HealthDelta, NetworkConnection conn)
	{
		GameObject player;
		if (!PlayerInfection)
		{
			if (pos == Vector3.zero)
			{
				pos = NetworkManager.singleton.GetStartPosition().position;
			}
			player = UnityEngine.Object.Instantiate(Resources.Load("PlayerInstance"), pos, Quaternion.Euler(Vector3.zero)) as GameObject;
		}
		else
		{
			Vector3 position;
			if (pos == Vector3.zero)
			{
				RandomSpawnInstanceScript[] spawnPoints = UnityEngine.Object.FindObjectsOfType<RandomSpawnInstanceScript>();
				position = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].transform.position;
			}
			else
			{
				position = pos;
			}
			player = UnityEngine.Object.Instantiate(Resources.Load("PlayerMonsters/PlayerBlownHead"), position, Quaternion.Euler(Vector3.zero)) as GameObject;
			player.GetComponent<PlayerScript>().NetworkPlayerHealth = HealthDelta;
		}
		NetworkServer.ReplacePlayerForConnection(conn, player);
	}

	/// <summary>
	/// Always spawns the normal player prefab, ignoring PlayerInfection and HealthDelta. A zero
	/// position is replaced by a network start position.
	/// </summary>
	public void SpawnNormalPlayer(Vector3 pos, float HealthDelta, NetworkConnection conn)
	{
		if (pos == Vector3.zero)
		{
			pos = NetworkManager.singleton.GetStartPosition().position;
		}
		GameObject player = UnityEngine.Object.Instantiate(Resources.Load("PlayerInstance"), pos, Quaternion.Euler(Vector3.zero)) as GameObject;
		NetworkServer.ReplacePlayerForConnection(conn, player);
	}

	/// <summary>
	/// Overwrites the local timer with the server's value and refreshes the timer text if a canvas
	/// exists.
	/// </summary>
	[ClientRpc]
	private void RpcUpdateClientsTimer(int syncTimer)
	{
		GameTimer = syncTimer;
		GameCanvasScript._instance?.UpdateTimerText();
		Debug.Log("Timer updated!");
	}

	/// <summary>
	/// Does nothing once GameHasStarted is true. Otherwise it resets the current score, starts the
	/// game canvas, and sets local lives: 3 with extralife, 2 without it, and 0 when Deployments is
	/// off.
	/// </summary>
	[ClientRpc]
	public void RpcPlayersAreReady()
	{
		if (GameHasStarted)
		{
			return;
		}
		MenuCanvasUnlockablesScript.CurrentScore = 0;
		UnityEngine.Object.FindObjectOfType<GameCanvasScript>().GameIsStarting();
		if (Deployments)
		{
			if (SettingsManagerScript.extralife)
			{
				CoopLivesLeft = 3;
			}
			else
			{
				CoopLivesLeft = 2;
			}
		}
		else
		{
			CoopLivesLeft = 0;
		}
	}

	public void SetLocalLobbyPlayer(LobbyPlayerScript player)
	{
		Debug.Log("NetworkedGameManagerScript Local player set!");
		localLobbyPlayer = player;
	}

	/// <summary>
	/// Asks the local lobby player to change its ready state. SetLocalLobbyPlayer must have run
	/// first, or localLobbyPlayer is null.
	/// </summary>
	public void LobbyPlayerCheckReady()
	{
		localLobbyPlayer.CallCmdChangeReadyState();
	}

	public void SetLocalGamePlayer(PlayerScript player)
	{
		Debug.Log("NetworkedGameManagerScript Local Game player set!");
		localGamePlayer = player;
	}

	/// <summary>
	/// Keeps only the first instance; any later copy destroys its own GameObject.
	/// </summary>
	private void Awake()
	{
		if (_instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			_instance = this;
		}
	}

	/// <summary>
	/// Keeps the manager alive across scene loads, which is why round state is reset by hand.
	/// </summary>
	private void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	/// <summary>
	/// Server side: sends the completion RPC, then applies door modificators to doors below
	/// clearance 6. DoorsOpened opens them, and DoorsClosed lowers their clearance level to 0.
	/// </summary>
	public void MapGenerationCompleted()
	{
		CallRpcMapGenerationCompleted();
		DoorScript[] doors = UnityEngine.Object.FindObjectsOfType<DoorScript>();
		foreach (DoorScript doorScript in doors)
		{
			if (doorScript.ClearanceLevel < 6)
			{
				if (gamemod == GameModificator.DoorsOpened)
				{
					doorScript.NetworkisOpened = true;
				}
				else if (gamemod == GameModificator.DoorsClosed)
				{
					doorScript.NetworkClearanceLevel = 0;
				}
			}
		}
	}

	/// <summary>
	/// Runs on each machine. It hides the loading screen only when RandomSpawns is on, counts
	/// documents in the local map, and shows the document task message in document modes. On the
	/// server, an already-met count sends the escape sequence at once, for example a map with 0
	/// documents and 0 collected.
	/// </summary>
	[ClientRpc]
	private void RpcMapGenerationCompleted()
	{
		if (_instance.RandomSpawns)
		{
			GameCanvasScript._instance.DisableLoadingScreen();
		}
		SetDocumentsAmount();
		if (currentGameMode == GameMode.DocumentFetch || currentGameMode == GameMode.DocumentFetchPlus)
		{
			GameCanvasScript._instance.AddMessageFromHeadquaters("hqmessages/tasks", 2);
		}
		if (base.isServer && DocumentsCollected >= DocumentsAmount && !escapeSequenceRpcSent)
		{
			CallRpcEscapeSequence();
			escapeSequenceRpcSent = true;
		}
	}

	/// <summary>
	/// Counts interactables whose task is DocumentPickup. It then picks the generator trigger with
	/// float Random.Range between 1 and half the count, truncated; with 12 documents the result is
	/// 1 to 6. Each machine draws its own value from UnityEngine.Random.
	/// </summary>
	public void SetDocumentsAmount()
	{
		List<InteractScriptNet> documents = new List<InteractScriptNet>();
		InteractScriptNet[] interactables = UnityEngine.Object.FindObjectsOfType<InteractScriptNet>();
		foreach (InteractScriptNet interactScriptNet in interactables)
		{
			if (interactScriptNet.task == InteractScriptNet.InteractTask.DocumentPickup)
			{
				documents.Add(interactScriptNet);
			}
		}
		DocumentsAmount = documents.Count;
		Documents_generator_trigger = (int)UnityEngine.Random.Range(1f, DocumentsAmount * 0.5f);
	}

	/// <summary>
	/// Waits 10 s and resets round state everywhere. On the server it then shows the return button,
	/// except in DocumentFetchPlus.
	/// </summary>
	public IEnumerator EndGameDelayCoroutine()
	{
		yield return new WaitForSeconds(10f);
		ServerResetGameVars();
		if (base.isServer && currentGameMode != GameMode.DocumentFetchPlus)
		{
			GameCanvasScript._instance.WinScreenShowReturnButton();
		}
	}

	/// <summary>
	/// Every frame, pressing F8 while L is held asks the server for the escape sequence. On the
	/// server, a countdown that is not -255 shrinks by frame time and starts the game once it
	/// reaches 0 or below. An interval of 30 starts after about 30 s; an interval of 0 starts on
	/// the next frame.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.F8) && Input.GetKey(KeyCode.L))
		{
			CallCmdSendTaskDebug();
		}
		if (base.isServer && forceStartServerTimer != -255f)
		{
			if (forceStartServerTimer > 0f)
			{
				forceStartServerTimer -= Time.deltaTime;
			}
			else if (!forceStartInit)
			{
				forceStartInit = true;
				LobbyNetworkManagerScript._instance.StartGame();
			}
		}
	}

	/// <summary>
	/// id 0 shows the win screen and, in DocumentFetchPlus, schedules the return button 10 s later.
	/// id 1 shows the defeat screen. Other ids do nothing.
	/// </summary>
	[ClientRpc]
	public void RpcShowWinScreen(int id)
	{
		if (id == 0)
		{
			GameCanvasScript._instance.ShowWinScreen();
			if (currentGameMode == GameMode.DocumentFetchPlus)
			{
				Invoke("InvokeShowSkipButton", 10f);
			}
		}
		else if (id == 1)
		{
			GameCanvasScript._instance.ShowDefeatScreen();
		}
	}

	private void InvokeShowSkipButton()
	{
		GameCanvasScript._instance.WinScreenShowReturnButton();
	}

	[ClientRpc]
	private void RpcUpdatePlayerList(int players)
	{
		GameCanvasScript._instance.CallPlayersRemaining(players);
	}

	[ClientRpc]
	public void RpcSendHQMessage(string path, int id)
	{
		GameCanvasScript._instance.AddMessageFromHeadquaters(path, id);
	}

	/// <summary>
	/// Turns an escaped player into a spectator at its current position on its own connection. It
	/// counts the player as saved, re-checks the round, and then sends 255 as the player-list
	/// value.
	/// </summary>
	public void PlayerHasEscaped(GameObject other)
	{
		CreateSpectatorPlayer(other.transform.position, other.GetComponent<NetworkIdentity>().connectionToClient);
		CheckSurvivedPlayers();
		CallRpcUpdatePlayerList(255);
	}

	/// <summary>
	/// Turns on the lights of every room generator, then the local generator lights.
	/// </summary>
	[ClientRpc]
	public void RpcGeneratorStart()
	{
		RandomRoomGenerationScript[] roomGenerators = UnityEngine.Object.FindObjectsOfType<RandomRoomGenerationScript>();
		foreach (RandomRoomGenerationScript randomRoomGenerationScript in roomGenerators)
		{
			randomRoomGenerationScript.ActivateLights();
		}
		GeneratorStartLetThereBeLight();
	}

	/// <summary>
	/// Maps each command and RPC name to its static handler. These names must match the strings
	/// passed to SendCommandInternal and SendRPCInternal, or messages go undispatched.
	/// </summary>
	static NetworkedGameManagerScript()
	{
		RegisterCommandDelegate(typeof(NetworkedGameManagerScript), "CmdApplySettings", InvokeCmdCmdApplySettings);
		RegisterCommandDelegate(typeof(NetworkedGameManagerScript), "CmdSendTaskDebug", InvokeCmdCmdSendTaskDebug);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcStartTimer", InvokeRpcRpcStartTimer);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcGenerationDone", InvokeRpcRpcGenerationDone);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcUpdatePlayersServerSettings", InvokeRpcRpcUpdatePlayersServerSettings);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcDefaultTaskCompleteMessage", InvokeRpcRpcDefaultTaskCompleteMessage);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcDemoSquadExplode", InvokeRpcRpcDemoSquadExplode);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcHardcoreOpenElevators", InvokeRpcRpcHardcoreOpenElevators);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcEscapeSequence", InvokeRpcRpcEscapeSequence);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcShowEndingScene", InvokeRpcRpcShowEndingScene);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcDebugGameIsEnding", InvokeRpcRpcDebugGameIsEnding);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcCueCorruptMusic", InvokeRpcRpcCueCorruptMusic);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcResetGameVars", InvokeRpcRpcResetGameVars);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcUpdateClientsTimer", InvokeRpcRpcUpdateClientsTimer);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcPlayersAreReady", InvokeRpcRpcPlayersAreReady);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcMapGenerationCompleted", InvokeRpcRpcMapGenerationCompleted);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcShowWinScreen", InvokeRpcRpcShowWinScreen);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcUpdatePlayerList", InvokeRpcRpcUpdatePlayerList);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcSendHQMessage", InvokeRpcRpcSendHQMessage);
		RegisterRpcDelegate(typeof(NetworkedGameManagerScript), "RpcGeneratorStart", InvokeRpcRpcGeneratorStart);
	}

	private void MirrorProcessed()
	{
	}

	/// <summary>
	/// SetSyncVar stores the value and marks bit 1 dirty when it changes, so OnSerialize sends it.
	/// Each property below takes the next power of two, and those bits must match the checks in
	/// OnSerialize and OnDeserialize.
	/// </summary>
	public bool NetworkGameHasStarted
	{
		get
		{
			return GameHasStarted;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref GameHasStarted, 1uL);
		}
	}

	/// <summary>
	/// When a local client is active on the server, the hook runs here before the value is stored.
	/// syncVarHookGuard blocks re-entry if the hook writes the property again.
	/// </summary>
	public int NetworkRandomGenerationSeed
	{
		get
		{
			return RandomGenerationSeed;
		}
		[param: In]
		set
		{
			if (NetworkServer.localClientActive && !base.syncVarHookGuard)
			{
				base.syncVarHookGuard = true;
				OnRandomGenSeedChange(value);
				base.syncVarHookGuard = false;
			}
			SetSyncVar(value, ref RandomGenerationSeed, 2uL);
		}
	}

	/// <summary>
	/// Same hook-then-store pattern, using bit 4.
	/// </summary>
	public GameMode NetworkcurrentGameMode
	{
		get
		{
			return currentGameMode;
		}
		[param: In]
		set
		{
			if (NetworkServer.localClientActive && !base.syncVarHookGuard)
			{
				base.syncVarHookGuard = true;
				OnGameModeChanged(value);
				base.syncVarHookGuard = false;
			}
			SetSyncVar(value, ref currentGameMode, 4uL);
		}
	}

	/// <summary>
	/// Same pattern with bit 8, so a host applies modificator visuals at the moment the server sets
	/// them.
	/// </summary>
	public GameModificator Networkgamemod
	{
		get
		{
			return gamemod;
		}
		[param: In]
		set
		{
			if (NetworkServer.localClientActive && !base.syncVarHookGuard)
			{
				base.syncVarHookGuard = true;
				OnGameModificatorSyncChanged(value);
				base.syncVarHookGuard = false;
			}
			SetSyncVar(value, ref gamemod, 8uL);
		}
	}

	public int NetworkCorruptionMultiplier
	{
		get
		{
			return CorruptionMultiplier;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref CorruptionMultiplier, 16uL);
		}
	}

	/// <summary>
	/// Same pattern with bit 32, so a host runs the documents music check on each pickup.
	/// </summary>
	public int NetworkDocumentsCollected
	{
		get
		{
			return DocumentsCollected;
		}
		[param: In]
		set
		{
			if (NetworkServer.localClientActive && !base.syncVarHookGuard)
			{
				base.syncVarHookGuard = true;
				OnDocumentsCollectedChange(value);
				base.syncVarHookGuard = false;
			}
			SetSyncVar(value, ref DocumentsCollected, 32uL);
		}
	}

	public int NetworkInfectionInterval
	{
		get
		{
			return InfectionInterval;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref InfectionInterval, 64uL);
		}
	}

	public int NetworkRestartInterval
	{
		get
		{
			return RestartInterval;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref RestartInterval, 128uL);
		}
	}

	public int NetworkDocsAmount
	{
		get
		{
			return DocsAmount;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref DocsAmount, 256uL);
		}
	}

	public int NetworkForceStartInterval
	{
		get
		{
			return ForceStartInterval;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref ForceStartInterval, 512uL);
		}
	}

	public bool NetworkFriendlyFire
	{
		get
		{
			return FriendlyFire;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref FriendlyFire, 1024uL);
		}
	}

	public bool NetworkBotMonsters
	{
		get
		{
			return BotMonsters;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref BotMonsters, 2048uL);
		}
	}

	public bool NetworkRandomClass
	{
		get
		{
			return RandomClass;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref RandomClass, 4096uL);
		}
	}

	public bool NetworkRandomChar
	{
		get
		{
			return RandomChar;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref RandomChar, 8192uL);
		}
	}

	public bool NetworkRandomSpawns
	{
		get
		{
			return RandomSpawns;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref RandomSpawns, 16384uL);
		}
	}

	public bool NetworkRandomItems
	{
		get
		{
			return RandomItems;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref RandomItems, 32768uL);
		}
	}

	public bool NetworkGameModificators
	{
		get
		{
			return GameModificators;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref GameModificators, 65536uL);
		}
	}

	public bool NetworkVoiceChat
	{
		get
		{
			return VoiceChat;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref VoiceChat, 131072uL);
		}
	}

	public bool NetworkPlayerInfection
	{
		get
		{
			return PlayerInfection;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref PlayerInfection, 262144uL);
		}
	}

	public bool NetworkSelfRevivals
	{
		get
		{
			return SelfRevivals;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref SelfRevivals, 524288uL);
		}
	}

	public bool NetworkDeployments
	{
		get
		{
			return Deployments;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref Deployments, 1048576uL);
		}
	}

	public bool NetworkSessionGame
	{
		get
		{
			return SessionGame;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref SessionGame, 2097152uL);
		}
	}

	/// <summary>
	/// Same pattern with bit 4194304; the hook updates the menu's MOTD text.
	/// </summary>
	public string NetworkMessageOfTheDay
	{
		get
		{
			return MessageOfTheDay;
		}
		[param: In]
		set
		{
			if (NetworkServer.localClientActive && !base.syncVarHookGuard)
			{
				base.syncVarHookGuard = true;
				OnMessageOfTheDayChanged(value);
				base.syncVarHookGuard = false;
			}
			SetSyncVar(value, ref MessageOfTheDay, 4194304uL);
		}
	}

	public int NetworkMapSize
	{
		get
		{
			return MapSize;
		}
		[param: In]
		set
		{
			SetSyncVar(value, ref MapSize, 8388608uL);
		}
	}

	/// <summary>
	/// Server-side handler for CmdApplySettings. It reads arguments in exactly the order
	/// CallCmdApplySettings writes them, and logs an error instead when no server is active.
	/// </summary>
	protected static void InvokeCmdCmdApplySettings(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("Command CmdApplySettings called on client.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).CmdApplySettings(reader.ReadPackedInt32(), GeneratedNetworkCode._ReadArrayBoolean_None(reader), GeneratedNetworkCode._ReadArrayBoolean_None(reader), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadPackedInt32(), reader.ReadString(), reader.ReadBoolean(), reader.ReadPackedInt32(), reader.ReadPackedInt32(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadPackedInt32(), reader.ReadPackedInt32(), reader.ReadPackedInt32());
		}
	}

	protected static void InvokeCmdCmdSendTaskDebug(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("Command CmdSendTaskDebug called on client.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).CmdSendTaskDebug();
		}
	}

	/// <summary>
	/// On the server the command runs directly. Elsewhere the arguments are written in a fixed
	/// order and sent on channel 0, so adding or reordering a parameter needs the same change in
	/// InvokeCmdCmdApplySettings.
	/// </summary>
	public void CallCmdApplySettings(int inf, bool[] classInfo, bool[] charInfo, bool ffire, bool botmonsters, bool randomclass, bool randomperks, bool gamemods, bool voicechat, bool playerinf, bool revivals, bool deployments, int seed, string motd, bool session, int mapsize, int restart, bool randominv, bool randomspawn, int docsAmnt, int forceStart, int gamemode)
	{
		if (base.isServer)
		{
			CmdApplySettings(inf, classInfo, charInfo, ffire, botmonsters, randomclass, randomperks, gamemods, voicechat, playerinf, revivals, deployments, seed, motd, session, mapsize, restart, randominv, randomspawn, docsAmnt, forceStart, gamemode);
			return;
		}
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		writer.WritePackedInt32(inf);
		GeneratedNetworkCode._WriteArrayBoolean_None(writer, classInfo);
		GeneratedNetworkCode._WriteArrayBoolean_None(writer, charInfo);
		writer.Write(ffire);
		writer.Write(botmonsters);
		writer.Write(randomclass);
		writer.Write(randomperks);
		writer.Write(gamemods);
		writer.Write(voicechat);
		writer.Write(playerinf);
		writer.Write(revivals);
		writer.Write(deployments);
		writer.WritePackedInt32(seed);
		writer.Write(motd);
		writer.Write(session);
		writer.WritePackedInt32(mapsize);
		writer.WritePackedInt32(restart);
		writer.Write(randominv);
		writer.Write(randomspawn);
		writer.WritePackedInt32(docsAmnt);
		writer.WritePackedInt32(forceStart);
		writer.WritePackedInt32(gamemode);
		SendCommandInternal(typeof(NetworkedGameManagerScript), "CmdApplySettings", writer, 0);
	}

	/// <summary>
	/// Runs directly on the server; a client sends an empty command message.
	/// </summary>
	public void CallCmdSendTaskDebug()
	{
		if (base.isServer)
		{
			CmdSendTaskDebug();
			return;
		}
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendCommandInternal(typeof(NetworkedGameManagerScript), "CmdSendTaskDebug", writer, 0);
	}

	/// <summary>
	/// The client-side RPC handlers below share one pattern. Each logs an error when no client is
	/// active; otherwise it calls the Rpc method, reading any arguments in the order the matching
	/// CallRpc method wrote them.
	/// </summary>
	protected static void InvokeRpcRpcStartTimer(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcStartTimer called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcStartTimer();
		}
	}

	protected static void InvokeRpcRpcGenerationDone(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcGenerationDone called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcGenerationDone();
		}
	}

	protected static void InvokeRpcRpcUpdatePlayersServerSettings(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcUpdatePlayersServerSettings called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcUpdatePlayersServerSettings();
		}
	}

	protected static void InvokeRpcRpcDefaultTaskCompleteMessage(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcDefaultTaskCompleteMessage called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcDefaultTaskCompleteMessage();
		}
	}

	protected static void InvokeRpcRpcDemoSquadExplode(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcDemoSquadExplode called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcDemoSquadExplode();
		}
	}

	protected static void InvokeRpcRpcHardcoreOpenElevators(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcHardcoreOpenElevators called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcHardcoreOpenElevators(reader.ReadBoolean());
		}
	}

	protected static void InvokeRpcRpcEscapeSequence(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcEscapeSequence called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcEscapeSequence();
		}
	}

	protected static void InvokeRpcRpcShowEndingScene(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcShowEndingScene called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcShowEndingScene();
		}
	}

	protected static void InvokeRpcRpcDebugGameIsEnding(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcDebugGameIsEnding called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcDebugGameIsEnding();
		}
	}

	protected static void InvokeRpcRpcCueCorruptMusic(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcCueCorruptMusic called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcCueCorruptMusic();
		}
	}

	protected static void InvokeRpcRpcResetGameVars(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcResetGameVars called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcResetGameVars();
		}
	}

	protected static void InvokeRpcRpcUpdateClientsTimer(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcUpdateClientsTimer called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcUpdateClientsTimer(reader.ReadPackedInt32());
		}
	}

	protected static void InvokeRpcRpcPlayersAreReady(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcPlayersAreReady called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcPlayersAreReady();
		}
	}

	protected static void InvokeRpcRpcMapGenerationCompleted(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcMapGenerationCompleted called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcMapGenerationCompleted();
		}
	}

	protected static void InvokeRpcRpcShowWinScreen(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcShowWinScreen called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcShowWinScreen(reader.ReadPackedInt32());
		}
	}

	protected static void InvokeRpcRpcUpdatePlayerList(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcUpdatePlayerList called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcUpdatePlayerList(reader.ReadPackedInt32());
		}
	}

	protected static void InvokeRpcRpcSendHQMessage(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcSendHQMessage called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcSendHQMessage(reader.ReadString(), reader.ReadPackedInt32());
		}
	}

	protected static void InvokeRpcRpcGeneratorStart(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcGeneratorStart called on server.");
		}
		else
		{
			((NetworkedGameManagerScript)obj).RpcGeneratorStart();
		}
	}

	/// <summary>
	/// Each CallRpc method below takes a pooled writer, writes its arguments, and sends the RPC by
	/// name to clients on channel 0.
	/// </summary>
	public void CallRpcStartTimer()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcStartTimer", writer, 0);
	}

	public void CallRpcGenerationDone()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcGenerationDone", writer, 0);
	}

	public void CallRpcUpdatePlayersServerSettings()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcUpdatePlayersServerSettings", writer, 0);
	}

	public void CallRpcDefaultTaskCompleteMessage()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcDefaultTaskCompleteMessage", writer, 0);
	}

	public void CallRpcDemoSquadExplode()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcDemoSquadExplode", writer, 0);
	}

	public void CallRpcHardcoreOpenElevators(bool state)
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		writer.Write(state);
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcHardcoreOpenElevators", writer, 0);
	}

	public void CallRpcEscapeSequence()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcEscapeSequence", writer, 0);
	}

	public void CallRpcShowEndingScene()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcShowEndingScene", writer, 0);
	}

	public void CallRpcDebugGameIsEnding()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcDebugGameIsEnding", writer, 0);
	}

	public void CallRpcCueCorruptMusic()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcCueCorruptMusic", writer, 0);
	}

	public void CallRpcResetGameVars()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcResetGameVars", writer, 0);
	}

	public void CallRpcUpdateClientsTimer(int syncTimer)
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		writer.WritePackedInt32(syncTimer);
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcUpdateClientsTimer", writer, 0);
	}

	public void CallRpcPlayersAreReady()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcPlayersAreReady", writer, 0);
	}

	public void CallRpcMapGenerationCompleted()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcMapGenerationCompleted", writer, 0);
	}

	public void CallRpcShowWinScreen(int id)
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		writer.WritePackedInt32(id);
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcShowWinScreen", writer, 0);
	}

	public void CallRpcUpdatePlayerList(int players)
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		writer.WritePackedInt32(players);
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcUpdatePlayerList", writer, 0);
	}

	public void CallRpcSendHQMessage(string path, int id)
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		writer.Write(path);
		writer.WritePackedInt32(id);
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcSendHQMessage", writer, 0);
	}

	public void CallRpcGeneratorStart()
	{
		NetworkWriter writer = NetworkWriterPool.GetWriter();
		SendRPCInternal(typeof(NetworkedGameManagerScript), "RpcGeneratorStart", writer, 0);
	}

	/// <summary>
	/// With forceAll, every synced field is written in bit order. Otherwise the dirty mask is
	/// written first, followed only by the fields whose bits are set, in the same order. The return
	/// value tells whether anything was written.
	/// </summary>
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		bool result = base.OnSerialize(writer, forceAll);
		if (forceAll)
		{
			writer.Write(GameHasStarted);
			writer.WritePackedInt32(RandomGenerationSeed);
			writer.WritePackedInt32((int)currentGameMode);
			writer.WritePackedInt32((int)gamemod);
			writer.WritePackedInt32(CorruptionMultiplier);
			writer.WritePackedInt32(DocumentsCollected);
			writer.WritePackedInt32(InfectionInterval);
			writer.WritePackedInt32(RestartInterval);
			writer.WritePackedInt32(DocsAmount);
			writer.WritePackedInt32(ForceStartInterval);
			writer.Write(FriendlyFire);
			writer.Write(BotMonsters);
			writer.Write(RandomClass);
			writer.Write(RandomChar);
			writer.Write(RandomSpawns);
			writer.Write(RandomItems);
			writer.Write(GameModificators);
			writer.Write(VoiceChat);
			writer.Write(PlayerInfection);
			writer.Write(SelfRevivals);
			writer.Write(Deployments);
			writer.Write(SessionGame);
			writer.Write(MessageOfTheDay);
			writer.WritePackedInt32(MapSize);
			return true;
		}
		// The mask goes first so OnDeserialize knows which fields follow.
		writer.WritePackedUInt64(base.syncVarDirtyBits);
		if ((base.syncVarDirtyBits & 1L) != 0L)
		{
			writer.Write(GameHasStarted);
			result = true;
		}
		if ((base.syncVarDirtyBits & 2L) != 0L)
		{
			writer.WritePackedInt32(RandomGenerationSeed);
			result = true;
		}
		if ((base.syncVarDirtyBits & 4L) != 0L)
		{
			writer.WritePackedInt32((int)currentGameMode);
			result = true;
		}
		if ((base.syncVarDirtyBits & 8L) != 0L)
		{
			writer.WritePackedInt32((int)gamemod);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x10L) != 0L)
		{
			writer.WritePackedInt32(CorruptionMultiplier);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x20L) != 0L)
		{
			writer.WritePackedInt32(DocumentsCollected);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x40L) != 0L)
		{
			writer.WritePackedInt32(InfectionInterval);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x80L) != 0L)
		{
			writer.WritePackedInt32(RestartInterval);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x100L) != 0L)
		{
			writer.WritePackedInt32(DocsAmount);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x200L) != 0L)
		{
			writer.WritePackedInt32(ForceStartInterval);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x400L) != 0L)
		{
			writer.Write(FriendlyFire);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x800L) != 0L)
		{
			writer.Write(BotMonsters);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x1000L) != 0L)
		{
			writer.Write(RandomClass);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x2000L) != 0L)
		{
			writer.Write(RandomChar);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x4000L) != 0L)
		{
			writer.Write(RandomSpawns);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x8000L) != 0L)
		{
			writer.Write(RandomItems);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x10000L) != 0L)
		{
			writer.Write(GameModificators);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x20000L) != 0L)
		{
			writer.Write(VoiceChat);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x40000L) != 0L)
		{
			writer.Write(PlayerInfection);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x80000L) != 0L)
		{
			writer.Write(SelfRevivals);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x100000L) != 0L)
		{
			writer.Write(Deployments);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x200000L) != 0L)
		{
			writer.Write(SessionGame);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x400000L) != 0L)
		{
			writer.Write(MessageOfTheDay);
			result = true;
		}
		if ((base.syncVarDirtyBits & 0x800000L) != 0L)
		{
			writer.WritePackedInt32(MapSize);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Mirrors OnSerialize. The initial state reads every field in the same order, while updates
	/// read the mask and then only the marked fields. For hooked fields, the hook runs before the
	/// value is stored through the property.
	/// </summary>
	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		base.OnDeserialize(reader, initialState);
		if (initialState)
		{
			bool gameHasStarted = reader.ReadBoolean();
			NetworkGameHasStarted = gameHasStarted;
			int num = reader.ReadPackedInt32();
			OnRandomGenSeedChange(num);
			NetworkRandomGenerationSeed = num;
			GameMode networkcurrentGameMode = (GameMode)reader.ReadPackedInt32();
			OnGameModeChanged(networkcurrentGameMode);
			NetworkcurrentGameMode = networkcurrentGameMode;
			GameModificator gameModificator = (GameModificator)reader.ReadPackedInt32();
			OnGameModificatorSyncChanged(gameModificator);
			Networkgamemod = gameModificator;
			int networkCorruptionMultiplier = reader.ReadPackedInt32();
			NetworkCorruptionMultiplier = networkCorruptionMultiplier;
			int num2 = reader.ReadPackedInt32();
			OnDocumentsCollectedChange(num2);
			NetworkDocumentsCollected = num2;
			int networkInfectionInterval = reader.ReadPackedInt32();
			NetworkInfectionInterval = networkInfectionInterval;
			int networkRestartInterval = reader.ReadPackedInt32();
			NetworkRestartInterval = networkRestartInterval;
			int networkDocsAmount = reader.ReadPackedInt32();
			NetworkDocsAmount = networkDocsAmount;
			int networkForceStartInterval = reader.ReadPackedInt32();
			NetworkForceStartInterval = networkForceStartInterval;
			bool networkFriendlyFire = reader.ReadBoolean();
			NetworkFriendlyFire = networkFriendlyFire;
			bool networkBotMonsters = reader.ReadBoolean();
			NetworkBotMonsters = networkBotMonsters;
			bool networkRandomClass = reader.ReadBoolean();
			NetworkRandomClass = networkRandomClass;
			bool networkRandomChar = reader.ReadBoolean();
			NetworkRandomChar = networkRandomChar;
			bool networkRandomSpawns = reader.ReadBoolean();
			NetworkRandomSpawns = networkRandomSpawns;
			bool networkRandomItems = reader.ReadBoolean();
			NetworkRandomItems = networkRandomItems;
			bool networkGameModificators = reader.ReadBoolean();
			NetworkGameModificators = networkGameModificators;
			bool networkVoiceChat = reader.ReadBoolean();
			NetworkVoiceChat = networkVoiceChat;
			bool networkPlayerInfection = reader.ReadBoolean();
			NetworkPlayerInfection = networkPlayerInfection;
			bool networkSelfRevivals = reader.ReadBoolean();
			NetworkSelfRevivals = networkSelfRevivals;
			bool networkDeployments = reader.ReadBoolean();
			NetworkDeployments = networkDeployments;
			bool networkSessionGame = reader.ReadBoolean();
			NetworkSessionGame = networkSessionGame;
			string text = reader.ReadString();
			OnMessageOfTheDayChanged(text);
			NetworkMessageOfTheDay = text;
			int networkMapSize = reader.ReadPackedInt32();
			NetworkMapSize = networkMapSize;
			return;
		}
		// Reading a field whose bit is clear, or skipping one whose bit is set, misaligns every
		// later read.
		long num3 = (long)reader.ReadPackedUInt64();
		if ((num3 & 1L) != 0L)
		{
			bool networkGameHasStarted = reader.ReadBoolean();
			NetworkGameHasStarted = networkGameHasStarted;
		}
		if ((num3 & 2L) != 0L)
		{
			int num = reader.ReadPackedInt32();
			OnRandomGenSeedChange(num);
			NetworkRandomGenerationSeed = num;
		}
		if ((num3 & 4L) != 0L)
		{
			GameMode networkcurrentGameMode2 = (GameMode)reader.ReadPackedInt32();
			OnGameModeChanged(networkcurrentGameMode2);
			NetworkcurrentGameMode = networkcurrentGameMode2;
		}
		if ((num3 & 8L) != 0L)
		{
			GameModificator gameModificator2 = (GameModificator)reader.ReadPackedInt32();
			OnGameModificatorSyncChanged(gameModificator2);
			Networkgamemod = gameModificator2;
		}
		if ((num3 & 0x10L) != 0L)
		{
			int networkCorruptionMultiplier2 = reader.ReadPackedInt32();
			NetworkCorruptionMultiplier = networkCorruptionMultiplier2;
		}
		if ((num3 & 0x20L) != 0L)
		{
			int num2 = reader.ReadPackedInt32();
			OnDocumentsCollectedChange(num2);
			NetworkDocumentsCollected = num2;
		}
		if ((num3 & 0x40L) != 0L)
		{
			int networkInfectionInterval2 = reader.ReadPackedInt32();
			NetworkInfectionInterval = networkInfectionInterval2;
		}
		if ((num3 & 0x80L) != 0L)
		{
			int networkRestartInterval2 = reader.ReadPackedInt32();
			NetworkRestartInterval = networkRestartInterval2;
		}
		if ((num3 & 0x100L) != 0L)
		{
			int networkDocsAmount2 = reader.ReadPackedInt32();
			NetworkDocsAmount = networkDocsAmount2;
		}
		if ((num3 & 0x200L) != 0L)
		{
			int networkForceStartInterval2 = reader.ReadPackedInt32();
			NetworkForceStartInterval = networkForceStartInterval2;
		}
		if ((num3 & 0x400L) != 0L)
		{
			bool networkFriendlyFire2 = reader.ReadBoolean();
			NetworkFriendlyFire = networkFriendlyFire2;
		}
		if ((num3 & 0x800L) != 0L)
		{
			bool networkBotMonsters2 = reader.ReadBoolean();
			NetworkBotMonsters = networkBotMonsters2;
		}
		if ((num3 & 0x1000L) != 0L)
		{
			bool networkRandomClass2 = reader.ReadBoolean();
			NetworkRandomClass = networkRandomClass2;
		}
		if ((num3 & 0x2000L) != 0L)
		{
			bool networkRandomChar2 = reader.ReadBoolean();
			NetworkRandomChar = networkRandomChar2;
		}
		if ((num3 & 0x4000L) != 0L)
		{
			bool networkRandomSpawns2 = reader.ReadBoolean();
			NetworkRandomSpawns = networkRandomSpawns2;
		}
		if ((num3 & 0x8000L) != 0L)
		{
			bool networkRandomItems2 = reader.ReadBoolean();
			NetworkRandomItems = networkRandomItems2;
		}
		if ((num3 & 0x10000L) != 0L)
		{
			bool networkGameModificators2 = reader.ReadBoolean();
			NetworkGameModificators = networkGameModificators2;
		}
		if ((num3 & 0x20000L) != 0L)
		{
			bool networkVoiceChat2 = reader.ReadBoolean();
			NetworkVoiceChat = networkVoiceChat2;
		}
		if ((num3 & 0x40000L) != 0L)
		{
			bool networkPlayerInfection2 = reader.ReadBoolean();
			NetworkPlayerInfection = networkPlayerInfection2;
		}
		if ((num3 & 0x80000L) != 0L)
		{
			bool networkSelfRevivals2 = reader.ReadBoolean();
			NetworkSelfRevivals = networkSelfRevivals2;
		}
		if ((num3 & 0x100000L) != 0L)
		{
			bool networkDeployments2 = reader.ReadBoolean();
			NetworkDeployments = networkDeployments2;
		}
		if ((num3 & 0x200000L) != 0L)
		{
			bool networkSessionGame2 = reader.ReadBoolean();
			NetworkSessionGame = networkSessionGame2;
		}
		if ((num3 & 0x400000L) != 0L)
		{
			string text2 = reader.ReadString();
			OnMessageOfTheDayChanged(text2);
			NetworkMessageOfTheDay = text2;
		}
		if ((num3 & 0x800000L) != 0L)
		{
			int networkMapSize2 = reader.ReadPackedInt32();
			NetworkMapSize = networkMapSize2;
		}
	}
}
