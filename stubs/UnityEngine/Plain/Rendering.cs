// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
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
		public Ray ViewportPointToRay(Vector3 pos) { return new Ray(); }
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

	// Keeps the parameters it is given; plays nothing.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetTrigger(string name) { parameters[name] = true; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
