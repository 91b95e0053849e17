// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftAlt, RightBracket, Escape, Return, Space,
		Mouse0, Mouse1, Mouse2,
	}

	/// <summary>Nothing is pressed unless set with SetKey/SetButton/SetAxis; changes show from the next frame.</summary>
	public static class Input
	{
		static readonly HashSet<string> wanted = new HashSet<string>(), held = new HashSet<string>(), before = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static void SetKey(KeyCode key, bool isHeld) { Want("key:" + key, isHeld); }
		public static void SetButton(string buttonName, bool isHeld) { Want("btn:" + buttonName, isHeld); }
		public static void SetAxis(string axisName, float value) { lock (axes) axes[axisName] = value; }

		static void Want(string id, bool on) { lock (wanted) { if (on) wanted.Add(id); else wanted.Remove(id); } }

		internal static void NextFrame()
		{
			before.Clear();
			before.UnionWith(held);
			held.Clear();
			lock (wanted) held.UnionWith(wanted);
		}

		internal static void Clear()
		{
			lock (wanted) wanted.Clear();
			held.Clear();
			before.Clear();
			lock (axes) axes.Clear();
		}

		static bool Down(string id) { return held.Contains(id) && !before.Contains(id); }
		static bool Up(string id) { return !held.Contains(id) && before.Contains(id); }

		static KeyCode Parse(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			if (Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetKey(KeyCode key) { return held.Contains("key:" + key); }
		public static bool GetKeyDown(KeyCode key) { return Down("key:" + key); }
		public static bool GetKeyUp(KeyCode key) { return Up("key:" + key); }
		public static bool GetKey(string name) { return GetKey(Parse(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		public static bool GetButton(string buttonName) { return held.Contains("btn:" + buttonName); }
		public static bool GetButtonDown(string buttonName) { return Down("btn:" + buttonName); }
		public static bool GetButtonUp(string buttonName) { return Up("btn:" + buttonName); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static float GetAxis(string axisName) { lock (axes) return axes.TryGetValue(axisName, out var v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { foreach (var id in held) if (!before.Contains(id)) return true; return false; } }
	}
}
