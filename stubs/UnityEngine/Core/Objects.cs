// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal Object CloneAsset()
		{
			var c = (Object)MemberwiseClone();
			c.destroyed = false;
			return c;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) EngineLoop.pendingDestroys.Add((obj, Time.time + t));
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.dontDestroy = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, (position, rotation)); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, (position, rotation)); }

		public static T FindObjectOfType<T>() where T : Object
		{
			var all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var r = new List<T>();
			foreach (var go in EngineLoop.objects.ToArray())
			{
				if (!go.IsLive || !go.activeInHierarchy) continue;
				if (go is T g) r.Add(g);
				foreach (var c in go.components)
					if (c is T t && !c.destroyed) r.Add(t);
			}
			return r.ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeSelfFlag = true, dontDestroy, template;
		/// <summary>
		/// Any string is accepted as a tag here. Unity throws when an object is given a tag that is
		/// not defined in its tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			EngineLoop.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy { get { return activeSelfFlag && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy); } }
		internal bool IsLive { get { return !destroyed && !tr.root.go.template; } }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (was != activeInHierarchy) EngineLoop.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c;
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (tr.GetType() == type) return tr;
				var old = tr;
				var t = (Transform)Activator.CreateInstance(type, true);
				t.go = this;
				t.CopyFrom(old);
				components[components.IndexOf(old)] = t;
				old.destroyed = true;
				tr = t;
				return t;
			}
			c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is Behaviour b && IsLive && activeInHierarchy) EngineLoop.Awaken(b);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var r = new List<T>();
			foreach (var c in components) if (c is T t && !c.destroyed) r.Add(t);
			return r.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			var all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var r = new List<T>();
			Collect(this, includeInactive, r, true);
			return r.ToArray();
		}
		// The object it is called on is searched even when inactive; its children only when active (or includeInactive).
		static void Collect<T>(GameObject g, bool includeInactive, List<T> r, bool self = false)
		{
			if (!self && !includeInactive && !g.activeInHierarchy) return;
			foreach (var c in g.components) if (c is T t && !c.destroyed) r.Add(t);
			foreach (var ch in g.tr.children.ToArray()) Collect(ch.go, includeInactive, r);
		}
		public T GetComponentInParent<T>()
		{
			for (var t = tr; t != null; t = t.parentTr)
			{
				if (!t.go.activeInHierarchy) continue;
				foreach (var c in t.go.components) if (c is T r && !c.destroyed) return r;
			}
			return default;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var r = new List<GameObject>();
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			foreach (var go in EngineLoop.objects) if (go.IsLive && go.activeInHierarchy && go.tag == tag) r.Add(go);
			return r.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public enum Space { Self }

	public class Transform : Component
	{
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void CopyFrom(Transform o)
		{
			localPosition = o.localPosition; localRotation = o.localRotation; localScale = o.localScale;
			parentTr = o.parentTr;
			if (parentTr != null) parentTr.children[parentTr.children.IndexOf(o)] = this;
			children.AddRange(o.children);
			foreach (var c in children) c.parentTr = this;
		}

		public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }

		public Vector3 position
		{
			get { return parentTr == null ? localPosition : parentTr.TransformPoint(localPosition); }
			set { localPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTr == null ? localRotation : parentTr.rotation * localRotation; }
			set { localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		internal Vector3 lossyScale { get { return parentTr == null ? localScale : Vector3.Scale(parentTr.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		internal Vector3 TransformPoint(Vector3 p)
		{
			var v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTr == null ? v : parentTr.TransformPoint(v);
		}
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = parentTr == null ? p : parentTr.InverseTransformPoint(p);
			v = Quaternion.Inverse(localRotation) * (v - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTr) return;
			for (var t = p; t != null; t = t.parentTr) if (t == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			parentTr?.children.Remove(this);
			parentTr = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (was != go.activeInHierarchy) EngineLoop.ActivationChanged(go, !was);
		}

		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.parentTr) if (t == p) return true;
			return false;
		}

		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d);
		}
		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z)); }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;
		internal bool awoken, onEnableCalled, started;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (!awoken || destroyed || !go.IsLive || !go.activeInHierarchy) return;
				if (value && !onEnableCalled) { onEnableCalled = true; EngineLoop.Call(this, "OnEnable"); }
				else if (!value && onEnableCalled) { onEnableCalled = false; EngineLoop.Call(this, "OnDisable"); }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.IsLive || !go.activeInHierarchy)
			{
				Debug.LogError("StartCoroutine on " + go.name + ": the object is not active, so the routine is not run.");
				return null;
			}
			var co = new Coroutine { owner = this };
			co.stack.Push(routine);
			EngineLoop.coroutines.Add(co);
			EngineLoop.Step(co);
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
		public void StopAllCoroutines()
		{
			foreach (var co in EngineLoop.coroutines) if (co.owner == this) co.done = true;
		}

		public void Invoke(string methodName, float time) { EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, at = Time.time + time }); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waitFor;
		internal float resumeAt;
		internal int lastStepFrame;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	// Time has no scale here, so real time and game time are the same.
	public sealed class WaitForSecondsRealtime : WaitForSeconds
	{
		/// <summary>
		/// Unity's WaitForSecondsRealtime is a CustomYieldInstruction, not a WaitForSeconds. Here
		/// it derives from WaitForSeconds, so any check for WaitForSeconds also matches it and it
		/// is waited on the same way.
		/// </summary>
		public WaitForSecondsRealtime(float time) : base(time) { }
	}
	public sealed class WaitForEndOfFrame { }
	public sealed class WaitForFixedUpdate { }

	public class AsyncOperation
	{
		internal volatile bool done;
		public bool isDone { get { return done; } }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } }

	public enum RuntimeInitializeLoadType { BeforeSceneLoad }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
	}
}
