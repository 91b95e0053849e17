// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Instantiate: clones a hierarchy and copies serialized fields, remapping references into the clone.</summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? place)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("Instantiate was given no object: it is null or destroyed.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			EngineLoop.holdAwake++;
			try
			{
				root = CloneTree(srcGo, map);
				foreach (var pair in map)
					if (pair.Key is Component c) CopyFields(c, pair.Value, c.GetType(), map, 0);
				root.name = srcGo.name + "(Clone)";
				var t = root.tr;
				if (parent == null) { t.localPosition = srcGo.tr.position; t.localRotation = srcGo.tr.rotation; }
				else t.SetParent(parent, false);
				if (place != null) { t.position = place.Value.pos; t.rotation = place.Value.rot; }
			}
			finally { EngineLoop.holdAwake--; }
			if (root.IsLive && root.activeInHierarchy && EngineLoop.holdAwake == 0) EngineLoop.AwakenTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
			map[src] = g;
			foreach (var c in src.components)
			{
				if (c.destroyed) continue;
				Component n;
				if (c is Transform st)
				{
					n = g.AddComponent(st.GetType());
					var t = (Transform)n;
					t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
				}
				else
				{
					n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.go = g;
					g.components.Add(n);
					if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
				}
				map[c] = n;
			}
			foreach (var ch in src.tr.children)
			{
				var cc = CloneTree(ch.go, map);
				cc.tr.parentTr = g.tr;
				g.tr.children.Add(cc.tr);
			}
			return g;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		static List<FieldInfo> Fields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out var list)) return list;
				list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
							list.Add(f);
				fieldCache[type] = list;
				return list;
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& !t.IsAbstract && t.Assembly != typeof(object).Assembly;
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in Fields(type)) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
		}

		static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a [Serializable] class type stays null in the clone here, whereas
			// Unity's serializer has no null for such classes and gives the clone a new default
			// instance.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var r) ? r : o;
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == typeof(Object).Assembly)) return v;
			if (depth > 10) return null;
			if (v is Array a)
			{
				var et = t.GetElementType();
				var na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), et, map, depth + 1), i);
				return na;
			}
			if (v is IList l && t.IsGenericType)
			{
				var et = t.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in l) nl.Add(Copy(e, et, map, depth + 1));
				return nl;
			}
			// The copy is built from the value's runtime type, so a derived-class value keeps its
			// type; Unity, without [SerializeReference], copies such a field only as its declared
			// type.
			var type = v.GetType();
			var n = Activator.CreateInstance(type, true);
			CopyFields(v, n, type, map, depth + 1);
			return n;
		}
	}
}
