// Networking replacement for Mirror, written from the game's calls (does the real work).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
	public class SyncVarAttribute : Attribute { public string hook; }
	public class CommandAttribute : Attribute { public int channel; }
	public class ClientRpcAttribute : Attribute { public int channel; }
	public class SceneAttribute : Attribute { }

	// A collection whose contents the owning NetworkBehaviour's base OnSerialize / OnDeserialize carry.
	public abstract class SyncObject
	{
		internal bool dirty;
		internal abstract void Serialize(NetworkWriter writer);
		internal abstract void Deserialize(NetworkReader reader);
	}

	public class SyncList<T> : SyncObject, IEnumerable<T>
	{
		readonly List<T> items = new List<T>();
		readonly Action<NetworkWriter, T> write;
		readonly Func<NetworkReader, T> read;

		protected SyncList(Action<NetworkWriter, T> write, Func<NetworkReader, T> read)
		{
			this.write = write;
			this.read = read;
		}

		public int Count => items.Count;

		public T this[int index]
		{
			get => items[index];
			set
			{
				if (EqualityComparer<T>.Default.Equals(items[index], value)) return;
				items[index] = value;
				dirty = true;
			}
		}

		public void Add(T item) { items.Add(item); dirty = true; }
		public void Clear() { items.Clear(); dirty = true; }
		public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// Each time it is sent, this stub writes the whole list (count, then every item), unlike
		/// Mirror's SyncList, which sends a delta as a list of change operations.
		/// </summary>
		internal override void Serialize(NetworkWriter writer)
		{
			writer.WritePackedInt32(items.Count);
			foreach (T item in items) write(writer, item);
		}

		internal override void Deserialize(NetworkReader reader)
		{
			int count = reader.ReadPackedInt32();
			if (count < 0 || count > reader.Length - reader.Position)
				throw new System.IO.EndOfStreamException("SyncList count out of range: " + count);
			items.Clear();
			for (int i = 0; i < count; i++) items.Add(read(reader));
			dirty = false;
		}
	}

	public class SyncListInt : SyncList<int>
	{
		public SyncListInt() : base((w, v) => w.WritePackedInt32(v), r => r.ReadPackedInt32()) { }
	}

	public class SyncListBool : SyncList<bool>
	{
		public SyncListBool() : base((w, v) => w.Write(v), r => r.ReadBoolean()) { }
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void RemoteCallHandler(NetworkBehaviour obj, NetworkReader reader);

		static readonly Dictionary<string, RemoteCallHandler> commands = new Dictionary<string, RemoteCallHandler>();
		static readonly Dictionary<string, RemoteCallHandler> rpcs = new Dictionary<string, RemoteCallHandler>();

		readonly List<SyncObject> syncObjects = new List<SyncObject>();
		NetworkIdentity identity;
		protected ulong syncVarDirtyBits;
		protected bool syncVarHookGuard;

		internal NetworkIdentity netIdentity
		{
			get
			{
				if (identity == null) identity = GetComponentInParent<NetworkIdentity>();
				return identity;
			}
		}

		public bool isServer { get { NetworkIdentity id = netIdentity; return id != null && id.isServer; } }
		public bool isLocalPlayer { get { NetworkIdentity id = netIdentity; return id != null && id.isLocalPlayer; } }
		public uint netId { get { NetworkIdentity id = netIdentity; return id != null ? id.netId : 0; } }
		public NetworkConnection connectionToClient { get { NetworkIdentity id = netIdentity; return id != null ? id.connectionToClient : null; } }

		public virtual void OnStartLocalPlayer() { }

		protected void SetSyncVar<T>(T value, ref T fieldValue, ulong dirtyBit)
		{
			if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
			fieldValue = value;
			syncVarDirtyBits |= dirtyBit;
		}

		protected void InitSyncObject(SyncObject syncObject) => syncObjects.Add(syncObject);

		internal bool IsDirty()
		{
			if (syncVarDirtyBits != 0) return true;
			foreach (SyncObject syncObject in syncObjects) if (syncObject.dirty) return true;
			return false;
		}

		internal void ClearDirty()
		{
			syncVarDirtyBits = 0;
			foreach (SyncObject syncObject in syncObjects) syncObject.dirty = false;
		}

		// The sync lists: all of them in the initial state, else a changed flag and the changed ones.
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			bool written = false;
			foreach (SyncObject syncObject in syncObjects)
			{
				bool send = initialState || syncObject.dirty;
				if (!initialState) writer.Write(send);
				if (send) { syncObject.Serialize(writer); written = true; }
			}
			return written;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
			foreach (SyncObject syncObject in syncObjects)
				if (initialState || reader.ReadBoolean()) syncObject.Deserialize(reader);
		}

		protected static void RegisterCommandDelegate(Type owner, string command, RemoteCallHandler handler) => commands[owner.FullName + "." + command] = handler;
		protected static void RegisterRpcDelegate(Type owner, string rpc, RemoteCallHandler handler) => rpcs[owner.FullName + "." + rpc] = handler;

		internal static void Invoke(bool rpc, string key, NetworkBehaviour target, byte[] args)
		{
			if (!(rpc ? rpcs : commands).TryGetValue(key, out RemoteCallHandler handler))
			{
				Debug.LogError("No handler registered for " + key);
				return;
			}
			NetworkManager.Safe(() => handler(target, new NetworkReader(args)));
		}

		internal int ComponentIndex => Array.IndexOf(netIdentity.NetworkBehaviours, this);

		/// <summary>
		/// The channel argument is ignored here, and in SendRPCInternal, unlike Mirror, which sends
		/// on the given transport channel.
		/// </summary>
		protected void SendCommandInternal(Type owner, string command, NetworkWriter writer, int channel)
		{
			string key = owner.FullName + "." + command;
			byte[] args = writer.ToArray();
			NetworkWriterPool.Recycle(writer);
			if (netId == 0)
				Debug.LogWarning("Command " + command + " called on an object that is not spawned.");
			else if (NetworkServer.localClientActive)
				Invoke(false, key, this, args);
			else if (NetworkClient.isConnected)
				NetworkClient.Send(Messages.Call(MsgType.Command, netId, ComponentIndex, key, args));
			else
				Debug.LogWarning("Command " + command + " called without a connection to the server.");
		}

		protected void SendRPCInternal(Type owner, string rpc, NetworkWriter writer, int channel)
		{
			string key = owner.FullName + "." + rpc;
			byte[] args = writer.ToArray();
			NetworkWriterPool.Recycle(writer);
			if (!NetworkServer.active)
				Debug.LogError("RPC " + rpc + " called on client.");
			else if (netId == 0)
				Debug.LogWarning("RPC " + rpc + " called on an object that is not spawned.");
			else
			{
				NetworkServer.SendToReady(Messages.Call(MsgType.Rpc, netId, ComponentIndex, key, args));
				if (NetworkServer.localClientActive) Invoke(true, key, this, args);
			}
		}
	}

	public class NetworkIdentity : MonoBehaviour
	{
		public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

		public uint netId { get; internal set; }
		internal bool isServer;
		public bool isLocalPlayer { get; internal set; }
		public NetworkConnection connectionToClient { get; internal set; }

		// The prefab a network-spawned object was made from; null for objects the scene built.
		internal string prefabName;
		NetworkBehaviour[] behaviours;

		internal NetworkBehaviour[] NetworkBehaviours =>
			behaviours ??= Array.FindAll(GetComponentsInChildren<NetworkBehaviour>(true), b => b.netIdentity == this);

		internal static NetworkIdentity Of(GameObject obj)
		{
			NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
			return id != null ? id : obj.AddComponent<NetworkIdentity>();
		}

		internal void ForEach(Action<NetworkBehaviour> action)
		{
			foreach (NetworkBehaviour b in NetworkBehaviours) if (b != null) NetworkManager.Safe(() => action(b));
		}

		// Entries of (component index, OnSerialize bytes): every component, or in a delta only the dirty ones.
		internal byte[] Serialize(bool initialState)
		{
			NetworkWriter writer = new NetworkWriter();
			NetworkBehaviour[] list = NetworkBehaviours;
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i] == null || (!initialState && !list[i].IsDirty())) continue;
				NetworkWriter part = new NetworkWriter();
				NetworkManager.Safe(() => list[i].OnSerialize(part, initialState));
				if (!initialState) list[i].ClearDirty();
				writer.WritePackedInt32(i);
				writer.WriteBytesAndSize(part.ToArray());
			}
			return initialState || writer.Position > 0 ? writer.ToArray() : null;
		}

		internal void Deserialize(byte[] data, bool initialState)
		{
			NetworkReader reader = new NetworkReader(data);
			NetworkBehaviour[] list = NetworkBehaviours;
			while (reader.Position < reader.Length)
			{
				int i = reader.ReadPackedInt32();
				byte[] part = reader.ReadBytesAndSize();
				if (i >= 0 && i < list.Length && list[i] != null)
					NetworkManager.Safe(() => list[i].OnDeserialize(new NetworkReader(part), initialState));
			}
		}

		// The networked objects in the scene not yet spawned; a NetworkBehaviour without an identity gets one.
		internal static IEnumerable<NetworkIdentity> Unspawned()
		{
			foreach (NetworkBehaviour b in FindObjectsOfType<NetworkBehaviour>())
			{
				if (b == null) continue;
				NetworkIdentity id = b.netIdentity;
				if (id == null) id = b.gameObject.AddComponent<NetworkIdentity>();
				if (id.netId == 0) yield return id;
			}
		}

		// Forgets every spawned object; those for which destroy() says so are destroyed, the rest stay unspawned.
		internal static void ClearSpawned(Func<NetworkIdentity, bool> destroy)
		{
			foreach (NetworkIdentity id in spawned.Values)
			{
				if (id == null) continue;
				if (destroy(id)) Destroy(id.gameObject);
				id.netId = 0;
				id.isServer = id.isLocalPlayer = false;
				id.connectionToClient = null;
			}
			spawned.Clear();
		}
	}

	/// <summary>
	/// This stub only holds an Animator reference and synchronizes nothing, unlike Mirror's
	/// NetworkAnimator, which sends the animator's parameters and triggers to other clients.
	/// </summary>
	public class NetworkAnimator : NetworkBehaviour
	{
		public Animator animator;
	}
}
