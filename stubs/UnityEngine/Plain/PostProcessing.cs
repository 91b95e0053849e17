// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
	public class ParameterOverride<T>
	{
		public T value;
		public ParameterOverride() { }
		public ParameterOverride(T value) { this.value = value; }
	}

	public class FloatParameter : ParameterOverride<float> { }
	public class BoolParameter : ParameterOverride<bool>
	{
		public BoolParameter() : base(true) { }
	}

	public class PostProcessEffectSettings
	{
		public BoolParameter enabled = new BoolParameter();
	}

	public class AmbientOcclusion : PostProcessEffectSettings { }
	public class MotionBlur : PostProcessEffectSettings { }
	public class Bloom : PostProcessEffectSettings { }
	public class ChromaticAberration : PostProcessEffectSettings
	{
		public FloatParameter intensity = new FloatParameter();
	}
	public class Vignette : PostProcessEffectSettings
	{
		public FloatParameter intensity = new FloatParameter();
	}
	public class ColorGrading : PostProcessEffectSettings
	{
		public FloatParameter postExposure = new FloatParameter(), temperature = new FloatParameter(), contrast = new FloatParameter(), saturation = new FloatParameter();
	}

	public class PostProcessProfile : ScriptableObject
	{
		public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
		/// <summary>
		/// Adding a type already in the list appends a second entry in this stub, while the
		/// package's AddSettings throws when that effect already exists.
		/// </summary>
		public T AddSettings<T>() where T : PostProcessEffectSettings, new()
		{
			var s = new T();
			settings.Add(s);
			return s;
		}
		public bool TryGetSettings<T>(out T outSettings) where T : PostProcessEffectSettings
		{
			foreach (var s in settings)
				if (s is T t) { outSettings = t; return true; }
			outSettings = null;
			return false;
		}
	}

	public class PostProcessVolume : MonoBehaviour
	{
		public PostProcessProfile profile;
	}
}
