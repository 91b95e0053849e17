using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;

public class LobbyNetworkManagerScript : NetworkManager {

	//Instance of THIS script
	public static LobbyNetworkManagerScript _instance;

	//link to the GameManager object
	private NetworkedGameManagerScript _managerinst;

	//1.4
	private readonly int _masterMaxPlayers = 18;

	//Useful scene management variables - where are we and where are we going?
	[Scene]
	public string NonGameScene;
	[Scene]
	public string GameScene;

	[SerializeField]
	private GameObject mainPlayerPrefab;

	[SerializeField]
	private GameObject gameManagerPrefab;

	private int GetCurrentPlayers()
	{
		// Counts lobby player objects in the scene; any lookup failure reports zero players rather
		// than throwing.
		try { return Object.FindObjectsOfType<LobbyPlayerScript>().Length; } catch { return 0; }
	}

	public override void Awake()
	{
		// Keeps a single manager across scene loads; a duplicate destroys itself before base.Awake
		// can register it.
		if (_instance == null) {
			base.Awake();
			_instance = this;
		} 
		else {
			Destroy(gameObject);
		}
	}

	public override void OnClientDisconnect(NetworkConnection conn)
	{
		base.OnClientDisconnect(conn);
	}
	public override void Start()
	{
		base.Start();

		Debug.Log(SceneManager.GetActiveScene().name + "~~" + NetworkManager.singleton.offlineScene);

		//if we start the server and we DONT stay in the lobbyscene , we force a scene switch as this is no return point.
		if (SceneManager.GetActiveScene().name != NonGameScene)
		{
			SceneManager.LoadScene(NonGameScene);
		}
	}
	
	//Points the offline scene to the lobby unless we already are in the lobby.
	private void SetLobbySceneAccordingToCurrentScene()
	{
		if (SceneManager.GetActiveScene().name != NonGameScene)
		{
			NetworkManager.singleton.offlineScene = NonGameScene;
		}
		else
		{
			// Inside the lobby an empty offline scene means stopping does not trigger a scene
			// reload.
			NetworkManager.singleton.offlineScene = "";
		}
	}

	public override void OnStartHost()
	{
		base.OnStartHost();

	}


	//Skapar Serverns gameplay manager
	public override void OnStartServer()
	{
		// Spawns the game manager when there is none; a stopped server has destroyed the one it spawned.
		if (_managerinst == null)
		{
			GameObject managerobject = Object.Instantiate(gameManagerPrefab);
            NetworkServer.Spawn(managerobject);
			_managerinst = managerobject.GetComponent<NetworkedGameManagerScript>();

       
        }

        //Reset to lobby!
        NetworkManager.singleton.offlineScene = NonGameScene;


        // The 2.5 second delay gives PauseScript time to exist before the addresses are sent.
        Invoke("InvokeSendIps", 2.5f);

        // Master Server: register if enabled (1.4)
        try
        {
            int dynamicPort = RelayRuntime.RoomIdAsInt();
            // A relay room id above zero is used as the listed port, otherwise the Telepathy port.
            _masterPort = dynamicPort > 0 ? dynamicPort : GetComponent<TelepathyTransport>().port;
            _masterServerName = PlayerPrefs.GetString("PlayerNickname") + "'s Server";
            StartCoroutine(MasterServerClient.Register(_masterServerName, _masterPort, _masterMaxPlayers, _masterInGame));

            // Start 25s heartbeat loop
            if (_masterHeartbeatCo != null) StopCoroutine(_masterHeartbeatCo);
            _masterHeartbeatCo = StartCoroutine(MasterHeartbeatLoop());
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Master register/heartbeat setup failed: " + ex.Message);
        }

        // Base runs last; a master server failure is logged and does not stop the server starting.
        base.OnStartServer();
    }

	private void InvokeSendIps()
	{
		var pause = Object.FindObjectOfType<PauseScript>();
		if (pause == null) { return; }
		pause.SendInfoAboutAddresses();
	}

	public override void OnStopServer()
	{
		NetworkedGameManagerScript manager = NetworkedGameManagerScript._instance;
		if (manager != null)
		{
			//Reset the gamevars in the manager
			manager.ResetGameVars();
		}
        // Relay shutdown errors are swallowed so base.OnStopServer always runs.
        try { RelayProxy.Ensure().StopAll(); } catch {}
        base.OnStopServer();
		// Runs after base shutdown so the offline scene reflects the scene being left.
		SetLobbySceneAccordingToCurrentScene();

        // Unregister from master (1.4)
        try
        {
            // The coroutine is stopped and cleared before unregistering, so no heartbeat re-lists
            // the server.
            if (_masterHeartbeatCo != null) { StopCoroutine(_masterHeartbeatCo); _masterHeartbeatCo = null; }
            StartCoroutine(MasterServerClient.Unregister(_masterPort));
            _masterInGame = false;
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Master unregister failed: " + ex.Message);
        }
    }

	public void DisconnectFromGame()
	{
		//to dc from anywhere for any non possessed player
		StopHost();
		// Also stops the heartbeat loop and any pending master server calls.
		StopAllCoroutines();
	}

	private void InvokeChangeConnectLock()
	{

	}

	//mutes audio while outside the lobby
	private void AudioListenerAndServerLockAccordingToScene()
	{
		if (SceneManager.GetActiveScene().name != NonGameScene)
		{
			AudioListener.volume = 0;
			Debug.Log("AUDIOLISTENERVOLUME = 0");
		}
	}

	public override void OnStopClient()
	{
        try { RelayProxy.Ensure().StopAll(); } catch {}
		MenuCanvasScript menuCanvas = FindObjectOfType<MenuCanvasScript>();
		if (menuCanvas != null)
		{
			menuCanvas.DisconnectionOccured();
		}

		base.OnStopClient();
		Debug.Log("CLEITN STOPPED!");

		// Every client stop returns to the lobby, whatever scene was active.
		SceneManager.LoadScene(NonGameScene);

	}
	public override void OnStartClient()
	{

		base.OnStartClient();

	}

	//also unused probably
	private void SwitchSceneAccordingToCurrentScene()
	{
		if (SceneManager.GetActiveScene().name != NonGameScene)
		{
			SceneManager.LoadScene(NonGameScene);
		}
	}

	//Once its called by the network manager we signal back to the server that we entered the scene and we are ready.
	public override void OnClientConnect (NetworkConnection conn)
	{
		Debug.Log("Client ENTERED A LOBBY!");
		base.OnClientConnect(conn);

		//Verify connection status
		var menuCanvas = FindObjectOfType<MenuCanvasScript>();
		if (menuCanvas != null) {
			menuCanvas.SuccesfulConnectionToServer();
		}

        // LMCortineStart starts one second after connecting, after the success notice above.
        MenuCanvasScript menu = FindObjectOfType<MenuCanvasScript>();
		if (menu != null)
        {
            menu.Invoke("LMCortineStart", 1f);
        }
    }

	//This function checks every players ready var and if all of them are ready it starts the game.
	public void OnPlayerChangedReady()
	{

		// Any player not ready aborts the start; an empty lobby finds no one and starts at once.
		LobbyPlayerScript[] lobbyPlayers = Object.FindObjectsOfType<LobbyPlayerScript>();
		for (int i = 0; i < lobbyPlayers.Length; i++)
		{
			if (!lobbyPlayers[i].ReadyToBegin)
			{
				return;
			}
		}
		StartGame();
	}

	public void StartGame()
	{
		//Calls the game rounds manager to process every clients args and to set the gamemods if it has to.
		NetworkedGameManagerScript._instance.CallRpcPlayersAreReady();

		// The one-second delay lets the ready RPC reach clients before the modifier is rolled.
		Invoke("GameModChange", 1f);

        // Mark in-game in master (1.4)
        try
        {
            _masterInGame = true;
            // Flags the listing as in-game so the master server shows a running match.
            StartCoroutine(MasterServerClient.Update(_masterPort, GetCurrentPlayers(), _masterInGame));
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Master update (start game) failed: " + ex.Message);
        }
    }

	private void GameModChange()
	{
		//If game mod enabled , enable a random one , however if disabled disable the roll.
		if (NetworkedGameManagerScript._instance.GameModificators)
		{
			// Random.Range with ints excludes the upper bound, so values 1 to 14: every modifier
			// after Nothing (0) up to LightenUp (14).
			NetworkedGameManagerScript._instance.Networkgamemod = (NetworkedGameManagerScript.GameModificator)Random.Range(1, 15);
		}
		else
		{
			NetworkedGameManagerScript._instance.Networkgamemod = NetworkedGameManagerScript.GameModificator.Nothing;
		}
		//Start up the networkedgamemanager
		NetworkedGameManagerScript._instance.OnGameSceneLoaded();
	}


	//wait a little bit to make sure all players have joined the in-game scene and then switch to the lobby.
	private IEnumerator GameIsStarting()
	{
		yield return new WaitForSecondsRealtime(2f);
		ServerChangeScene(NonGameScene);
	}

	public override void OnClientError(NetworkConnection conn, int errorCode)
	{
		base.OnClientError(conn, errorCode);
	}

	//Ser till att Player spawnas korrekt i spelet och även till att enheten håller på och startar om
	public override void OnServerAddPlayer(NetworkConnection conn, AddPlayerMessage extraMessage)
	{
		base.OnServerAddPlayer(conn, extraMessage);
		// Only late joiners in the game scene receive the settings, half a second after being
		// added.
		if (SceneManager.GetActiveScene().name == GameScene)
		{
			//Sends the server argoments about the client only if the client joins during a game session (as this is used for late joins)
			Invoke("ApplySettingsInvoke", 0.5f);
		}
		Invoke("PlayerConnectedInvoke", 1f);

        try
        {
            StartCoroutine(MasterServerClient.Update(_masterPort, GetCurrentPlayers(), _masterInGame));
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Master update (add player) failed: " + ex.Message);
        }
    }

	public override void OnServerDisconnect(NetworkConnection conn)
	{
        base.OnServerDisconnect(conn);
        // Assumes a ChatManagerScript exists; without one this throws before the master update.
        FindObjectOfType<ChatManagerScript>().WriteMessage("[Player has disconnected.]");

        try
        {
            StartCoroutine(MasterServerClient.Update(_masterPort, GetCurrentPlayers(), _masterInGame));
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Master update (disconnect) failed: " + ex.Message);
        }
    }


	private void PlayerConnectedInvoke()
	{
		

	}
	private void ApplySettingsInvoke()
	{
		NetworkedGameManagerScript._instance.ApplySettings();
	}

	public void PlayersReadyClear()
	{
		LobbyPlayerScript[] lobbyPlayers = Object.FindObjectsOfType<LobbyPlayerScript>();
		for (int i = 0; i < lobbyPlayers.Length; i++)
		{
			
			// Writing through NetworkReadyToBegin updates the synced field so clients also see the
			// reset.
			lobbyPlayers[i].NetworkReadyToBegin = false;
		}
	}

	// ---- 1.4 Master Server (keepalive/heartbeat) ----
	private string _masterServerName;
	private int _masterPort;
	private Coroutine _masterHeartbeatCo;
	private bool _masterInGame = false;

	private IEnumerator MasterHeartbeatLoop()
	{
		// Keep the server listing fresh and detect online/offline
		while (NetworkServer.active)
		{
			// Waiting first means the first heartbeat comes 25 seconds after registration.
			yield return new WaitForSeconds(25f);
			// If heartbeat roundtrip fails, master will be unreachable (offline)
			yield return MasterServerClient.Heartbeat(_masterPort);
			// Also push current info each tick (true = in-game)
			yield return MasterServerClient.Update(_masterPort, GetCurrentPlayers(), _masterInGame);
		}
	}

}
