// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		J, K, L, Y,
		Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		F4, F5, F7, F8, F9, F10, F12,
		LeftAlt, RightBracket,
		Mouse0, Mouse1,
	}

	/// <summary>
	/// Nothing is pressed unless set with SetKey/SetButton/SetAxis; changes show from the next frame.
	/// A click on an IMGUI button, queued with ClickGUI, is seen during the next frame only.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<string> wanted = new HashSet<string>(), held = new HashSet<string>(), before = new HashSet<string>();
		static readonly List<string> queuedClicks = new List<string>(), clicks = new List<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static void SetKey(KeyCode key, bool isHeld) { Want("key:" + key, isHeld); }
		public static void SetButton(string buttonName, bool isHeld) { Want("btn:" + buttonName, isHeld); }
		public static void SetAxis(string axisName, float value) { lock (axes) axes[axisName] = value; }

		public static void ClickGUI(string text) { lock (queuedClicks) queuedClicks.Add(text); }

		/// <summary>True once for a button whose text was clicked: the click is used up.</summary>
		internal static bool TakeClick(string text) { return clicks.Remove(text); }

		static void Want(string id, bool on) { lock (wanted) { if (on) wanted.Add(id); else wanted.Remove(id); } }

		internal static void NextFrame()
		{
			before.Clear();
			before.UnionWith(held);
			held.Clear();
			lock (wanted) held.UnionWith(wanted);
			clicks.Clear();
			lock (queuedClicks) { clicks.AddRange(queuedClicks); queuedClicks.Clear(); }
		}

		internal static void Clear()
		{
			lock (wanted) wanted.Clear();
			held.Clear();
			before.Clear();
			lock (axes) axes.Clear();
			lock (queuedClicks) queuedClicks.Clear();
			clicks.Clear();
		}

		static bool Down(string id) { return held.Contains(id) && !before.Contains(id); }
		static bool Up(string id) { return !held.Contains(id) && before.Contains(id); }

		public static bool GetKey(KeyCode key) { return held.Contains("key:" + key); }
		public static bool GetKeyDown(KeyCode key) { return Down("key:" + key); }
		// A key by its name: a digit 1-9 is that digit key, otherwise the name of a key.
		public static bool GetKeyDown(string name)
		{
			if (name.Length == 1 && name[0] >= '1' && name[0] <= '9') return GetKeyDown(KeyCode.Alpha1 + (name[0] - '1'));
			if (name.Length > 0 && char.IsLetter(name[0]) && Enum.TryParse(name, true, out KeyCode k)) return GetKeyDown(k);
			throw new ArgumentException("GetKeyDown: no key is called \"" + name + "\"");
		}
		public static bool GetButton(string buttonName) { return held.Contains("btn:" + buttonName); }
		public static bool GetButtonDown(string buttonName) { return Down("btn:" + buttonName); }
		public static bool GetButtonUp(string buttonName) { return Up("btn:" + buttonName); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static float GetAxis(string axisName) { lock (axes) return axes.TryGetValue(axisName, out var v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool anyKeyDown { get { foreach (var id in held) if (!before.Contains(id)) return true; return false; } }
	}
}
