// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
namespace UnityEngine
{
	public class GUIStyle { }

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	// Nothing is drawn: calls keep what is set and return defaults (no button is ever pressed).
	public static class GUI
	{
		public delegate void WindowFunction(int id);
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
		public static bool Button(string text) { return false; }
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename) { }
		public static void CaptureScreenshot(string filename, int superSize) { }
	}
}
