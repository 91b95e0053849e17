// Networking replacement for Mirror, written from the game's calls (does the real work).
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Mirror
{
	// Holds the TCP port the NetworkManager on the same GameObject listens on or connects to.
	public class TelepathyTransport : MonoBehaviour
	{
		public ushort port = 7777;
	}

	// One TCP connection. Frames are a 4-byte little-endian length and the message. A background thread
	// only reads frames into the owner's inbox; everything else happens on the main thread.
	internal class Peer
	{
		internal static readonly byte[] Connected = new byte[0];
		const int MaxFrame = 16 * 1024 * 1024;

		internal readonly int id;
		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly ConcurrentQueue<(Peer peer, byte[] data)> inbox;

		// Queues Connected, then each frame received, then null when the connection ends.
		internal Peer(int id, TcpClient client, ConcurrentQueue<(Peer, byte[])> inbox)
		{
			this.id = id;
			this.client = client;
			this.inbox = inbox;
			client.NoDelay = true;
			stream = client.GetStream();
			inbox.Enqueue((this, Connected));
			new Thread(ReadLoop) { IsBackground = true }.Start();
		}

		void ReadLoop()
		{
			try
			{
				byte[] header = new byte[4];
				while (true)
				{
					stream.ReadExactly(header);
					int size = BitConverter.ToInt32(header, 0);
					if (size < 0 || size > MaxFrame) break;
					byte[] data = new byte[size];
					stream.ReadExactly(data);
					inbox.Enqueue((this, data));
				}
			}
			catch (Exception) { }
			Close();
			inbox.Enqueue((this, null));
		}

		internal void Send(byte[] message)
		{
			byte[] frame = new byte[message.Length + 4];
			BitConverter.GetBytes(message.Length).CopyTo(frame, 0);
			message.CopyTo(frame, 4);
			try { lock (stream) stream.Write(frame, 0, frame.Length); }
			catch (Exception) { Close(); }
		}

		internal void Close()
		{
			try { client.Close(); } catch (Exception) { }
		}
	}

	internal enum MsgType : byte { AddPlayer = 1, Command, Rpc, Spawn, Destroy, Sync, Scene }

	internal static class Messages
	{
		internal static byte[] Make(MsgType type, Action<NetworkWriter> body)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.Write((byte)type);
			body?.Invoke(writer);
			return writer.ToArray();
		}

		// A Command or an Rpc: object, component index, "Class.Method", arguments.
		internal static byte[] Call(MsgType type, uint netId, int component, string key, byte[] args) => Make(type, w =>
		{
			w.WritePackedUInt32(netId);
			w.WritePackedInt32(component);
			w.Write(key);
			w.WriteBytesAndSize(args);
		});

		internal static byte[] Spawn(NetworkIdentity id, NetworkConnection to) => Make(MsgType.Spawn, w =>
		{
			w.WritePackedUInt32(id.netId);
			w.Write(to.identity == id);
			w.Write(id.prefabName == null);
			w.Write(id.prefabName ?? id.gameObject.name);
			w.Write(id.transform.position);
			w.Write(id.transform.rotation);
			w.WriteBytesAndSize(id.Serialize(true));
		});
	}
}
