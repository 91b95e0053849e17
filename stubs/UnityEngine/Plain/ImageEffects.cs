// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenOverlay : MonoBehaviour
	{
		public Texture2D texture;
	}

	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity, blur;
	}

	public class MotionBlur : MonoBehaviour
	{
		public float blurAmount;
	}
}
