// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
namespace UnityEngine
{
	public class GUIStyle { }

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	// Nothing is drawn: calls keep what is set; a window's contents are laid out at once, and a
	// button is pressed when a click on its text was queued with Input.ClickGUI.
	public static class GUI
	{
		public delegate void WindowFunction(int id);
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
		public static bool Button(string text) { return Input.TakeClick(text); }
	}

	// The renderer is not rebuilt: a screenshot is a blank placeholder, one black pixel as a PNG.
	public static class ScreenCapture
	{
		static readonly byte[] blank = System.Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==");

		public static void CaptureScreenshot(string filename) { System.IO.File.WriteAllBytes(filename, blank); }
		public static void CaptureScreenshot(string filename, int superSize) { CaptureScreenshot(filename); }
	}
}
