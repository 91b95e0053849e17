// Networking replacement for Mirror, written from the game's calls (does the real work).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Mirror
{
	public class AddPlayerMessage { }

	// A client as the server sees it, or the server as a client sees it. The host's local client uses id 0.
	public class NetworkConnection
	{
		internal readonly int connectionId;
		internal Peer peer;
		internal bool isReady;
		internal NetworkIdentity identity;

		internal NetworkConnection(int connectionId, Peer peer)
		{
			this.connectionId = connectionId;
			this.peer = peer;
		}

		public override string ToString() => "connection(" + connectionId + ")";
	}

	public static class NetworkServer
	{
		public static bool active { get; private set; }
		public static bool localClientActive { get; internal set; }

		internal static readonly Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();
		internal static readonly Queue<byte[]> hostInbox = new Queue<byte[]>();
		static ConcurrentQueue<(Peer peer, byte[] data)> inbox = new ConcurrentQueue<(Peer, byte[])>();
		static TcpListener listener;
		static int maxConnections;
		static int nextConnectionId;
		static uint nextNetId;
		static bool spawnAfterSceneLoad;

		internal static void Listen(int port, int maxConns)
		{
			TcpListener l = new TcpListener(IPAddress.Any, port);
			l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			l.Start();
			listener = l;
			maxConnections = maxConns;
			ConcurrentQueue<(Peer, byte[])> q = inbox = new ConcurrentQueue<(Peer, byte[])>();
			new Thread(() =>
			{
				try { while (true) new Peer(Interlocked.Increment(ref nextConnectionId), l.AcceptTcpClient(), q); }
				catch (Exception) { }
			}) { IsBackground = true }.Start();
			active = true;
		}

		internal static void Shutdown()
		{
			listener?.Stop();
			listener = null;
			foreach (NetworkConnection conn in connections.Values) conn.peer?.Close();
			while (inbox.TryDequeue(out var e)) e.peer.Close();
			connections.Clear();
			hostInbox.Clear();
			active = localClientActive = spawnAfterSceneLoad = false;
			// Objects spawned from prefabs go, as on a client; the scene's own objects stay and are spawned again when a server starts.
			NetworkIdentity.ClearSpawned(id => id.prefabName != null);
		}

		internal static void AddHostConnection(NetworkConnection conn)
		{
			localClientActive = true;
			connections[0] = conn;
		}

		internal static void SendToReady(byte[] message)
		{
			foreach (NetworkConnection conn in connections.Values)
				if (conn.isReady) conn.peer?.Send(message);
		}

		/// <summary>
		/// Unlike Mirror's Spawn, which also takes an optional owner connection, this one takes
		/// none, so an object spawned through it has no owner; within this class an owner is set
		/// only through ReplacePlayerForConnection.
		/// </summary>
		public static void Spawn(GameObject obj) => SpawnObject(obj, null, true);

		static void SpawnObject(GameObject obj, NetworkConnection owner, bool fromPrefab)
		{
			if (!active)
			{
				Debug.LogError("No server is running, so " + obj + " was not spawned.");
				return;
			}
			NetworkIdentity id = NetworkIdentity.Of(obj);
			if (id.netId != 0) return;
			if (fromPrefab) id.prefabName = PrefabName(obj.name);
			id.netId = ++nextNetId;
			id.isServer = true;
			id.connectionToClient = owner;
			NetworkIdentity.spawned[id.netId] = id;
			if (localClientActive) StartOnHostClient(id);
			foreach (NetworkConnection conn in connections.Values)
				if (conn.isReady && conn.peer != null) conn.peer.Send(Messages.Spawn(id, conn));
			// the spawn carried the whole state
			foreach (NetworkBehaviour b in id.NetworkBehaviours) if (b != null) b.ClearDirty();
		}

		static string PrefabName(string name)
		{
			while (name.EndsWith("(Clone)")) name = name.Substring(0, name.Length - 7).TrimEnd();
			return name;
		}

		internal static void StartOnHostClient(NetworkIdentity id)
		{
			id.isLocalPlayer = id.connectionToClient != null && id.connectionToClient.connectionId == 0 && id.connectionToClient.identity == id;
			if (id.isLocalPlayer) id.ForEach(b => b.OnStartLocalPlayer());
		}

		// Spawns the networked objects not yet spawned: those the scene built, and objects kept from an earlier run.
		internal static void SpawnObjects()
		{
			foreach (NetworkIdentity id in NetworkIdentity.Unspawned()) SpawnObject(id.gameObject, null, false);
		}

		/// <summary>
		/// Mirror returns false with an error when the new player object is already owned by a
		/// different connection; this stub has no such check and hands the object to conn whatever
		/// its earlier owner.
		/// </summary>
		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player)
		{
			if (conn == null)
			{
				Debug.LogError("ReplacePlayerForConnection: no connection for " + player);
				return false;
			}
			NetworkIdentity id = NetworkIdentity.Of(player);
			if (conn.identity != null && conn.identity != id) conn.identity.isLocalPlayer = false;
			conn.identity = id;
			if (id.netId == 0) { SpawnObject(player, conn, true); return true; }
			id.connectionToClient = conn;
			if (conn.peer != null) conn.peer.Send(Messages.Spawn(id, conn));
			else if (localClientActive && !id.isLocalPlayer)
			{
				id.isLocalPlayer = true;
				id.ForEach(b => b.OnStartLocalPlayer());
			}
			return true;
		}

		public static void Destroy(GameObject obj)
		{
			if (obj == null) return;
			NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
			if (active && id != null && id.netId != 0) Unspawn(id.netId);
			Object.Destroy(obj);
		}

		static void Unspawn(uint netId)
		{
			NetworkIdentity.spawned.Remove(netId);
			SendToReady(Messages.Make(MsgType.Destroy, w => w.WritePackedUInt32(netId)));
		}

		internal static void DestroyPlayerForConnection(NetworkConnection conn)
		{
			foreach (NetworkIdentity id in NetworkIdentity.spawned.Values.ToList())
				if (id != null && id.connectionToClient == conn) Destroy(id.gameObject);
			conn.identity = null;
		}

		internal static void ChangeScene(string sceneName)
		{
			byte[] message = Messages.Make(MsgType.Scene, w => w.Write(sceneName));
			foreach (NetworkConnection conn in connections.Values) conn.peer?.Send(message);
			SceneManager.LoadScene(sceneName);
			spawnAfterSceneLoad = true;
		}

		// Main thread, once a frame: messages in, objects destroyed meanwhile out, then the SyncVar deltas.
		internal static void Update()
		{
			if (!active) return;
			if (spawnAfterSceneLoad) { spawnAfterSceneLoad = false; SpawnObjects(); }
			while (active && localClientActive && hostInbox.Count > 0) Handle(connections[0], hostInbox.Dequeue());
			while (active && inbox.TryDequeue(out var e))
			{
				if (e.data == Peer.Connected)
				{
					if (connections.Count >= maxConnections) { e.peer.Close(); continue; }
					connections[e.peer.id] = new NetworkConnection(e.peer.id, e.peer);
					if (NetworkManager.networkSceneName != "") e.peer.Send(Messages.Make(MsgType.Scene, w => w.Write(NetworkManager.networkSceneName)));
				}
				else if (!connections.TryGetValue(e.peer.id, out NetworkConnection conn)) continue;
				else if (e.data == null)
				{
					connections.Remove(conn.connectionId);
					NetworkManager.Safe(() => NetworkManager.singleton.OnServerDisconnect(conn));
				}
				else Handle(conn, e.data);
			}
			if (!active) return;
			foreach (var pair in NetworkIdentity.spawned.Where(p => p.Value == null).ToList()) Unspawn(pair.Key);
			foreach (NetworkIdentity id in NetworkIdentity.spawned.Values.ToList())
			{
				if (id == null) continue;
				byte[] delta = id.Serialize(false);
				if (delta != null) SendToReady(Messages.Make(MsgType.Sync, w => { w.WritePackedUInt32(id.netId); w.WriteBytesAndSize(delta); }));
			}
		}

		static void Handle(NetworkConnection conn, byte[] data)
		{
			try
			{
				NetworkReader reader = new NetworkReader(data);
				switch ((MsgType)reader.ReadByte())
				{
					// In Mirror a connection becomes ready through its own ready message, sent
					// before the add-player request; here the AddPlayer message does both, and a
					// repeat from a connection that is already ready is dropped without any log.
					case MsgType.AddPlayer:
						if (conn.isReady) return;
						conn.isReady = true;
						if (conn.peer != null)
							foreach (NetworkIdentity id in NetworkIdentity.spawned.Values.ToList())
								if (id != null) conn.peer.Send(Messages.Spawn(id, conn));
						NetworkManager.singleton.OnServerAddPlayer(conn, new AddPlayerMessage());
						break;
					case MsgType.Command:
						uint netId = reader.ReadPackedUInt32();
						int index = reader.ReadPackedInt32();
						string key = reader.ReadString();
						byte[] args = reader.ReadBytesAndSize();
						if (!NetworkIdentity.spawned.TryGetValue(netId, out NetworkIdentity target) || target == null) return;
						// Every command from a connection that does not own the target is refused
						// here, whereas Mirror runs commands declared with requiresAuthority set
						// to false from any client.
						if (target.connectionToClient != conn)
							Debug.LogWarning("Command " + key + " for object " + netId + " refused: " + conn + " does not own it.");
						else if (index >= 0 && index < target.NetworkBehaviours.Length)
							NetworkBehaviour.Invoke(false, key, target.NetworkBehaviours[index], args);
						break;
				}
			}
			catch (Exception ex) { Debug.LogError("Message from " + conn + " failed: " + ex); }
		}
	}

	public static class NetworkClient
	{
		public static bool active { get; private set; }
		internal static bool isConnected;
		internal static NetworkConnection connection;
		static ConcurrentQueue<(Peer peer, byte[] data)> inbox = new ConcurrentQueue<(Peer, byte[])>();

		// The host's client: the server's objects are its objects.
		internal static void ConnectHost()
		{
			active = isConnected = true;
			connection = new NetworkConnection(0, null);
			NetworkServer.AddHostConnection(connection);
			foreach (NetworkIdentity id in NetworkIdentity.spawned.Values.ToList())
				if (id != null) NetworkServer.StartOnHostClient(id);
		}

		internal static void Connect(string address, int port)
		{
			active = true;
			connection = new NetworkConnection(0, null);
			ConcurrentQueue<(Peer, byte[])> q = inbox = new ConcurrentQueue<(Peer, byte[])>();
			new Thread(() =>
			{
				TcpClient client = new TcpClient();
				try { client.Connect(address, port); }
				catch (Exception) { client.Close(); q.Enqueue((null, null)); return; }
				if (q != inbox) client.Close();
				else new Peer(0, client, q);
			}) { IsBackground = true }.Start();
		}

		internal static void Shutdown()
		{
			connection?.peer?.Close();
			inbox = new ConcurrentQueue<(Peer, byte[])>();
			active = isConnected = false;
			connection = null;
			if (NetworkServer.active)
			{
				NetworkServer.localClientActive = false;
				NetworkServer.connections.Remove(0);
				foreach (NetworkIdentity id in NetworkIdentity.spawned.Values)
					if (id != null) id.isLocalPlayer = false;
			}
			else NetworkIdentity.ClearSpawned(id => id.prefabName != null);
		}

		internal static void Send(byte[] message)
		{
			if (NetworkServer.localClientActive) NetworkServer.hostInbox.Enqueue(message);
			else connection?.peer?.Send(message);
		}

		internal static void Update()
		{
			if (!active || NetworkServer.localClientActive) return;
			while (active && inbox.TryDequeue(out var e))
			{
				if (e.data == Peer.Connected)
				{
					connection.peer = e.peer;
					isConnected = true;
					NetworkManager.Safe(() => NetworkManager.singleton.OnClientConnect(connection));
				}
				else if (e.data == null)
				{
					isConnected = false;
					NetworkManager.Safe(() => NetworkManager.singleton.OnClientDisconnect(connection));
				}
				else if (Handle(e.data)) break;
			}
			foreach (var pair in NetworkIdentity.spawned.Where(p => p.Value == null).ToList())
				NetworkIdentity.spawned.Remove(pair.Key);
		}

		// Returns true after a scene change, so the rest waits for the next frame.
		static bool Handle(byte[] data)
		{
			try
			{
				NetworkReader reader = new NetworkReader(data);
				MsgType type = (MsgType)reader.ReadByte();
				if (type == MsgType.Scene)
				{
					SceneManager.LoadScene(reader.ReadString());
					return true;
				}
				uint netId = reader.ReadPackedUInt32();
				NetworkIdentity.spawned.TryGetValue(netId, out NetworkIdentity id);
				switch (type)
				{
					case MsgType.Spawn:
						OnSpawn(netId, id, reader);
						break;
					case MsgType.Destroy:
						NetworkIdentity.spawned.Remove(netId);
						if (id != null) Object.Destroy(id.gameObject);
						break;
					case MsgType.Sync:
						byte[] delta = reader.ReadBytesAndSize();
						if (id != null) id.Deserialize(delta, false);
						break;
					case MsgType.Rpc:
						int index = reader.ReadPackedInt32();
						string key = reader.ReadString();
						byte[] args = reader.ReadBytesAndSize();
						if (id != null && index >= 0 && index < id.NetworkBehaviours.Length)
							NetworkBehaviour.Invoke(true, key, id.NetworkBehaviours[index], args);
						break;
				}
			}
			catch (Exception ex) { Debug.LogError("Message from the server failed: " + ex); }
			return false;
		}

		static void OnSpawn(uint netId, NetworkIdentity id, NetworkReader reader)
		{
			bool local = reader.ReadBoolean();
			bool sceneObject = reader.ReadBoolean();
			string name = reader.ReadString();
			Vector3 position = reader.ReadVector3();
			Quaternion rotation = reader.ReadQuaternion();
			byte[] state = reader.ReadBytesAndSize();
			if (id == null)
			{
				id = sceneObject ? FindSceneObject(name) : Instantiate(name, position, rotation);
				if (id == null)
				{
					Debug.LogError("Spawn " + netId + ": no " + (sceneObject ? "scene object" : "prefab") + " named " + name);
					return;
				}
				id.netId = netId;
				NetworkIdentity.spawned[netId] = id;
			}
			bool becameLocal = local && !id.isLocalPlayer;
			if (becameLocal)
				foreach (NetworkIdentity other in NetworkIdentity.spawned.Values)
					if (other != null) other.isLocalPlayer = other == id;
			id.Deserialize(state, true);
			if (becameLocal) id.ForEach(b => b.OnStartLocalPlayer());
		}

		static NetworkIdentity FindSceneObject(string name)
		{
			foreach (NetworkIdentity id in NetworkIdentity.Unspawned())
				if (id.prefabName == null && id.gameObject.name == name) return id;
			return null;
		}

		static NetworkIdentity Instantiate(string name, Vector3 position, Quaternion rotation)
		{
			GameObject prefab = NetworkManager.singleton.FindPrefab(name);
			if (prefab == null) return null;
			NetworkIdentity id = NetworkIdentity.Of(Object.Instantiate(prefab, position, rotation));
			id.prefabName = name;
			return id;
		}
	}
}
