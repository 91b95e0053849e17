// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, DeferredShading = 3 }

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }

	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Vector2 mainTextureOffset;
		public Material() { }
		public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); }
		public void SetColor(string name, Color value) { props[name] = value; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return props.TryGetValue(name, out var v) ? v as Texture : null; }
		public void CopyPropertiesFromMaterial(Material mat) { props = new Dictionary<string, object>(mat.props); mainTextureOffset = mat.mainTextureOffset; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float farClipPlane = 1000f;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		// Nothing is rendered: every world point maps to the bottom-left corner of the screen.
		public Vector3 WorldToScreenPoint(Vector3 position) { return Vector3.zero; }
		// From the camera through the point of the view (0..1 across and up): the view spans
		// fieldOfView degrees from bottom to top and the screen's aspect across.
		public Ray ViewportPointToRay(Vector3 pos)
		{
			float up = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f), across = up * Screen.width / Screen.height;
			var local = new Vector3((pos.x * 2f - 1f) * across, (pos.y * 2f - 1f) * up, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public class Projector : Behaviour
	{
		public float farClipPlane = 100f;
	}

	// material and materials give this renderer its own copies on first use; sharedMaterials are the ones set on it.
	public class Renderer : Component
	{
		public bool enabled = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public Material[] sharedMaterials = new Material[0];
		bool ownCopies;
		public Material[] materials
		{
			get
			{
				if (!ownCopies)
				{
					ownCopies = true;
					for (int i = 0; i < sharedMaterials.Length; i++)
						if (sharedMaterials[i] != null) sharedMaterials[i] = new Material(sharedMaterials[i]);
				}
				return sharedMaterials;
			}
		}
		public Material material
		{
			get { var m = materials; return m.Length > 0 ? m[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public float widthMultiplier = 1f;
		Vector3[] positions = new Vector3[0];
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length) System.Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	// A controller asset's clips, reduced to their events: setting parameter to value (a trigger: any
	// SetTrigger) starts the clip, and method is sent to the Animator's object delay seconds later.
	public class AnimatorClips : Object
	{
		internal readonly List<(string parameter, object value, float delay, string method, object argument)> events
			= new List<(string, object, float, string, object)>();
		public AnimatorClips On(string parameter, object value, float delay, string method, object argument = null)
		{
			events.Add((parameter, value, delay, method, argument));
			return this;
		}
	}

	// Keeps the parameters it is given; a change that starts one of its clips schedules that clip's events.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public AnimatorClips clips;
		public void SetBool(string name, bool value) { Change(name, value); }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { Change(name, value); }
		public void SetTrigger(string name) { parameters[name] = true; StartClips(name, null); }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }

		void Change(string name, object value)
		{
			if (parameters.TryGetValue(name, out var old) && Equals(old, value)) return;
			parameters[name] = value;
			StartClips(name, value);
		}

		void StartClips(string name, object value)
		{
			if (clips == null || !enabled || !gameObject.activeInHierarchy) return;
			foreach (var e in clips.events)
				if (e.parameter == name && Equals(e.value, value))
					EngineLoop.clipEvents.Add((this, e.method, e.argument, Time.time + e.delay));
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
