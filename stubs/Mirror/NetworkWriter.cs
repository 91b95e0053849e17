// Networking replacement for Mirror, written from the game's calls (does the real work).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
	// Little-endian fixed-size values; packed integers are LEB128 varints (signed ones zigzagged).
	public class NetworkWriter
	{
		byte[] buffer = new byte[64];
		internal int Position;

		public byte[] ToArray()
		{
			byte[] data = new byte[Position];
			Array.Copy(buffer, data, Position);
			return data;
		}

		internal void Reset() => Position = 0;

		void Grow(int count)
		{
			if (Position + count > buffer.Length) Array.Resize(ref buffer, Math.Max(buffer.Length * 2, Position + count));
		}

		void WriteRaw(byte[] data, int count)
		{
			Grow(count);
			Array.Copy(data, 0, buffer, Position, count);
			Position += count;
		}

		internal void Write(byte value) { Grow(1); buffer[Position++] = value; }
		public void Write(bool value) => Write((byte)(value ? 1 : 0));
		public void Write(float value) => WriteRaw(BitConverter.GetBytes(value), 4);
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		internal void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }

		// null is length 0, otherwise byte count + 1
		public void Write(string value)
		{
			// No length limit is checked here, whereas Mirror's writer throws for a string longer
			// than its maximum string length.
			if (value == null) { WritePackedUInt32(0); return; }
			byte[] data = Encoding.UTF8.GetBytes(value);
			WritePackedUInt32((uint)data.Length + 1);
			WriteRaw(data, data.Length);
		}

		public void WriteBytesAndSize(byte[] value)
		{
			if (value == null) { WritePackedUInt32(0); return; }
			WritePackedUInt32((uint)value.Length + 1);
			WriteRaw(value, value.Length);
		}

		public void WritePackedUInt64(ulong value)
		{
			while (value >= 0x80) { Write((byte)(value | 0x80)); value >>= 7; }
			Write((byte)value);
		}
		public void WritePackedUInt32(uint value) => WritePackedUInt64(value);
		public void WritePackedInt32(int value) => WritePackedUInt64((uint)((value << 1) ^ (value >> 31)));
	}

	public class NetworkReader
	{
		readonly byte[] buffer;
		public int Position;
		public int Length => buffer.Length;

		public NetworkReader(byte[] data) { buffer = data; }

		byte[] ReadRaw(int count)
		{
			if (count < 0 || Position + count > buffer.Length)
				throw new EndOfStreamException("ReadBytes out of range: " + count);
			byte[] data = new byte[count];
			Array.Copy(buffer, Position, data, 0, count);
			Position += count;
			return data;
		}

		internal byte ReadByte()
		{
			if (Position >= buffer.Length) throw new EndOfStreamException("ReadByte out of range");
			return buffer[Position++];
		}
		public bool ReadBoolean() => ReadByte() != 0;
		public float ReadSingle() => BitConverter.ToSingle(ReadRaw(4), 0);
		public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
		internal Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
		public Color ReadColor() => new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());

		public string ReadString()
		{
			uint size = ReadPackedUInt32();
			return size == 0 ? null : Encoding.UTF8.GetString(ReadRaw((int)(size - 1)));
		}

		public byte[] ReadBytesAndSize()
		{
			uint size = ReadPackedUInt32();
			return size == 0 ? null : ReadRaw((int)(size - 1));
		}

		public ulong ReadPackedUInt64()
		{
			ulong value = 0;
			for (int shift = 0; shift < 64; shift += 7)
			{
				byte b = ReadByte();
				value |= (ulong)(b & 0x7F) << shift;
				if (b < 0x80) return value;
			}
			throw new InvalidDataException("Packed integer too long");
		}
		public uint ReadPackedUInt32() => (uint)ReadPackedUInt64();
		public int ReadPackedInt32()
		{
			uint value = ReadPackedUInt32();
			return (int)(value >> 1) ^ -(int)(value & 1);
		}
	}

	public static class NetworkWriterPool
	{
		static readonly Stack<NetworkWriter> pool = new Stack<NetworkWriter>();

		public static NetworkWriter GetWriter()
		{
			NetworkWriter writer = pool.Count > 0 ? pool.Pop() : new NetworkWriter();
			writer.Reset();
			return writer;
		}

		internal static void Recycle(NetworkWriter writer) => pool.Push(writer);
	}
}
