// Networking replacement for Mirror, written from the game's calls (does the real work).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
	// Marks a spawn point that GetStartPosition picks from.
	public class NetworkStartPosition : MonoBehaviour { }

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public string networkAddress = "localhost";
		public int maxConnections = 4;
		public GameObject playerPrefab;
		public List<GameObject> spawnPrefabs = new List<GameObject>();
		[Scene]
		public string offlineScene = "";
		[Scene]
		public string onlineScene = "";
		internal static string networkSceneName = "";
		bool pendingOnline;

		public bool isNetworkActive => NetworkServer.active || NetworkClient.active;

		/// <summary>
		/// A second NetworkManager replaces singleton here and is kept, unlike Mirror, which
		/// destroys the duplicate when dontDestroyOnLoad is set.
		/// </summary>
		public virtual void Awake()
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		public virtual void Start() { }

		// A started server loads its online scene in the next frame, after the objects made at its start have had their Start;
		// messages wait for it.
		void Update()
		{
			if (singleton != this) return;
			if (pendingOnline) { pendingOnline = false; if (NetworkServer.active) { networkSceneName = onlineScene; ServerChangeScene(onlineScene); } }
		}

		void LateUpdate()
		{
			if (singleton != this || pendingOnline) return;
			NetworkServer.Update();
			NetworkClient.Update();
		}

		void OnDestroy()
		{
			if (singleton != this) return;
			NetworkClient.Shutdown();
			NetworkServer.Shutdown();
			singleton = null;
		}

		internal static void Safe(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogError(e.ToString()); }
		}

		TelepathyTransport GetTransport()
		{
			TelepathyTransport transport = GetComponent<TelepathyTransport>();
			return transport != null ? transport : gameObject.AddComponent<TelepathyTransport>();
		}

		bool BeginServer()
		{
			singleton = this;
			try { NetworkServer.Listen(GetTransport().port, maxConnections); }
			catch (Exception e)
			{
				Debug.LogError("Server could not listen on port " + GetTransport().port + ": " + e.Message);
				return false;
			}
			Safe(OnStartServer);
			NetworkServer.SpawnObjects();
			networkSceneName = "";
			pendingOnline = !string.IsNullOrEmpty(onlineScene) && SceneManager.GetActiveScene().name != onlineScene;
			return true;
		}

		public void StartHost()
		{
			if (isNetworkActive || !BeginServer()) return;
			NetworkClient.ConnectHost();
			Safe(OnStartHost);
			Safe(OnStartClient);
			Safe(() => OnClientConnect(NetworkClient.connection));
		}

		public void StartClient()
		{
			if (isNetworkActive) return;
			singleton = this;
			NetworkClient.Connect(networkAddress, GetTransport().port);
			Safe(OnStartClient);
		}

		public void StopHost()
		{
			StopClient();
			StopServer();
		}

		void StopClient()
		{
			if (!NetworkClient.active) return;
			bool host = NetworkServer.active;
			Safe(OnStopClient);
			NetworkClient.Shutdown();
			if (!host) LoadOfflineScene();
		}

		void StopServer()
		{
			if (!NetworkServer.active) return;
			Safe(OnStopServer);
			NetworkServer.Shutdown();
			LoadOfflineScene();
		}

		void LoadOfflineScene()
		{
			if (!string.IsNullOrEmpty(offlineScene) && SceneManager.GetActiveScene().name != offlineScene)
				SceneManager.LoadScene(offlineScene);
		}

		// The server loads the scene and tells the clients to load it; its networked objects spawn next frame.
		public void ServerChangeScene(string newSceneName)
		{
			if (NetworkServer.active) NetworkServer.ChangeScene(newSceneName);
		}

		public Transform GetStartPosition()
		{
			NetworkStartPosition[] positions = FindObjectsOfType<NetworkStartPosition>();
			return positions.Length == 0 ? null : positions[UnityEngine.Random.Range(0, positions.Length)].transform;
		}

		// Client side: the prefab a spawned object was made from, by name (registered, or a Resources path).
		internal GameObject FindPrefab(string prefabName)
		{
			if (playerPrefab != null && playerPrefab.name == prefabName) return playerPrefab;
			return spawnPrefabs.Find(prefab => prefab != null && prefab.name == prefabName) ?? Resources.Load<GameObject>(prefabName);
		}

		public virtual void OnStartServer() { }
		public virtual void OnStartHost() { }
		public virtual void OnStartClient() { }
		public virtual void OnStopServer() { }
		public virtual void OnStopClient() { }

		public virtual void OnClientConnect(NetworkConnection conn) => NetworkClient.Send(Messages.Make(MsgType.AddPlayer, null));
		public virtual void OnClientDisconnect(NetworkConnection conn) => StopClient();
		public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
		public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayerForConnection(conn);

		public virtual void OnServerAddPlayer(NetworkConnection conn, AddPlayerMessage extraMessage)
		{
			if (playerPrefab == null)
			{
				Debug.LogError("No player prefab is set, so the connection gets no player.");
				return;
			}
			Transform start = GetStartPosition();
			GameObject player = start != null ? Instantiate(playerPrefab, start.position, start.rotation) : Instantiate(playerPrefab);
			NetworkServer.ReplacePlayerForConnection(conn, player);
		}
	}
}
