// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// These are plain public fields here that any code may assign; in Unity, time and
		/// deltaTime are read-only properties.
		/// </summary>
		public static float time, deltaTime;
		internal static int frameCount;
	}

	/// <summary>Drives the frames: lifecycle messages, coroutines, Invoke timers and destroys.</summary>
	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(Animator animator, string method, object argument, float at)> clipEvents = new List<(Animator, string, object, float)>();
		internal static int holdAwake;
		static bool initDone;

		internal class Invocation { public MonoBehaviour owner; public string method; public float at; }

		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name) { template = true };
		}

		public static void Frame(float deltaTime = 1f / 60f)
		{
			RuntimeInit();
			Input.NextFrame();
			Time.frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;

			foreach (var b in Running())
				if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
			foreach (var b in Running()) if (b.started && Live(b)) Call(b, "Update");
			foreach (var co in coroutines.ToArray()) if (!co.done && !(co.waitFor is WaitForEndOfFrame) && Ready(co)) Step(co);
			// No FixedUpdate is ever called, and trigger messages come after Update and coroutines
			// here, whereas Unity runs FixedUpdate and its physics callbacks before Update.
			Physics.SendTriggerMessages();
			foreach (var inv in invokes.ToArray())
			{
				if (inv.at > Time.time || !invokes.Remove(inv) || inv.owner.destroyed) continue;
				if (FindMethod(inv.owner.GetType(), inv.method) == null)
					Debug.LogError("Invoke: " + inv.owner.GetType().Name + " has no method " + inv.method + " to call.");
				else Call(inv.owner, inv.method);
			}
			foreach (var e in clipEvents.ToArray())
				if (e.at <= Time.time && clipEvents.Remove(e) && e.animator.enabled && e.animator.gameObject.activeInHierarchy && e.animator.gameObject.IsLive)
					SendMessage(e.animator.gameObject, e.method, e.argument);
			foreach (var b in Running()) if (b.started && Live(b)) Call(b, "LateUpdate");
			// OnGUI runs once per frame here; Unity can call it several times a frame, once for
			// each GUI event.
			foreach (var b in Running()) if (b.started && Live(b)) Call(b, "OnGUI");
			foreach (var co in coroutines.ToArray()) if (!co.done && co.waitFor is WaitForEndOfFrame) Step(co);
			coroutines.RemoveAll(c => c.done);
			foreach (var d in pendingDestroys.ToArray())
				if (d.at <= Time.time) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
		}

		public static void Run(float seconds)
		{
			const float dt = 1f / 60f;
			for (float t = 0f; t < seconds - 1e-5f; t += dt) Frame(dt);
		}

		public static bool RunUntil(Func<bool> done, float realSeconds)
		{
			var sw = Stopwatch.StartNew();
			var last = sw.Elapsed;
			while (!done())
			{
				if (sw.Elapsed.TotalSeconds >= realSeconds) break;
				var wait = 1000.0 / 60.0 - (sw.Elapsed - last).TotalMilliseconds;
				if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(wait));
				var now = sw.Elapsed;
				Frame((float)Math.Min(0.1, (now - last).TotalSeconds));
				last = now;
			}
			return done();
		}

		public static void Reset()
		{
			foreach (var go in objects.ToArray()) if (go.tr.parentTr == null) DestroyNow(go);
			objects.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			invokes.Clear();
			clipEvents.Clear();
			Physics.touching.Clear();
			holdAwake = 0;
			initDone = false;
			Time.time = Time.deltaTime = 0f;
			Time.frameCount = 0;
			Input.Clear();
			Resources.registered.Clear();
			SceneManager.active = new Scene("");
		}

		static List<Behaviour> Running()
		{
			var r = new List<Behaviour>();
			foreach (var go in objects.ToArray())
				if (go.IsLive && go.activeInHierarchy)
					foreach (var c in go.components) if (c is Behaviour b && b.awoken && !b.destroyed) r.Add(b);
			return r;
		}

		/// <summary>Whether b gets its messages now: an earlier script in this frame may have switched its object off or destroyed it.</summary>
		static bool Live(Behaviour b)
		{
			return b.enabled && !b.destroyed && b.go.activeInHierarchy;
		}

		/// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods once, before the first scene load or frame.</summary>
		internal static void RuntimeInit()
		{
			if (initDone) return;
			initDone = true;
			var asms = AppDomain.CurrentDomain.GetAssemblies().ToList();
			var entry = Assembly.GetEntryAssembly();
			if (entry != null)
				foreach (var n in entry.GetReferencedAssemblies())
					if (!asms.Any(a => a.FullName == n.FullName)) { try { asms.Add(Assembly.Load(n)); } catch { } }
			foreach (var a in asms)
			{
				if (a.IsDynamic || !a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")) continue;
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				// Every [RuntimeInitializeOnLoadMethod] method runs here at once, whatever load
				// type its attribute names, while Unity orders them by RuntimeInitializeLoadType
				// around the first scene load.
				foreach (var t in types)
					foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
							try { m.Invoke(null, null); }
							catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>The script's method of that name with at most maxParameters parameters, from the most derived class up.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int maxParameters = 0)
		{
			var key = (type, name, maxParameters);
			lock (methodCache)
			{
				if (methodCache.TryGetValue(key, out var found)) return found;
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= maxParameters && !m.IsGenericMethod);
					if (found != null) break;
				}
				methodCache[key] = found;
				return found;
			}
		}

		internal static void Call(Behaviour b, string name)
		{
			var m = FindMethod(b.GetType(), name);
			if (m == null) return;
			object r;
			try { r = m.Invoke(b, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
			catch (Exception e) { Debug.LogException(e); return; }
			// Any message that returns an IEnumerator becomes a coroutine here, including Update
			// and LateUpdate, which Unity refuses to run as coroutines.
			if (r is IEnumerator routine && b is MonoBehaviour mb && !b.destroyed) mb.StartCoroutine(routine);
		}

		/// <summary>Calls the method of that name, with no parameter or with the argument, on each enabled script of g.</summary>
		internal static void SendMessage(GameObject g, string name, object argument)
		{
			foreach (var c in g.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.destroyed || !mb.enabled) continue;
				var m = FindMethod(c.GetType(), name, 1);
				if (m == null) continue;
				var ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { argument == null ? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null)
					: ps[0].ParameterType.IsInstanceOfType(argument) ? argument : Convert.ChangeType(argument, ps[0].ParameterType) };
				try { m.Invoke(mb, args); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}

		internal static void Awaken(Behaviour b)
		{
			if (holdAwake > 0 || b.destroyed) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.onEnableCalled && !b.destroyed && b.go.activeInHierarchy) { b.onEnableCalled = true; Call(b, "OnEnable"); }
		}

		internal static void AwakenTree(GameObject g)
		{
			if (!g.activeSelf || g.destroyed) return;
			foreach (var c in g.components.ToArray()) if (c is Behaviour b) Awaken(b);
			foreach (var ch in g.tr.children.ToArray()) AwakenTree(ch.go);
		}

		/// <summary>Called when g's activeInHierarchy flipped.</summary>
		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			if (!g.IsLive) return;
			if (nowActive) { AwakenTree(g); return; }
			Deactivate(g, true);
		}

		static void Deactivate(GameObject g, bool top)
		{
			if (!top && !g.activeSelf) return;
			foreach (var c in g.components.ToArray())
				if (c is Behaviour b)
				{
					if (b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
					if (b is MonoBehaviour mb) mb.StopAllCoroutines();
				}
			foreach (var ch in g.tr.children.ToArray()) Deactivate(ch.go, false);
		}

		// ---- coroutines ----

		static bool Ready(Coroutine co)
		{
			if (co.lastStepFrame >= Time.frameCount) return false;
			switch (co.waitFor)
			{
				case WaitForSeconds _: return Time.time >= co.resumeAt;
				case Coroutine c: return c.done;
				case AsyncOperation a: return a.isDone;
				default: return true;
			}
		}

		internal static void Step(Coroutine co)
		{
			co.lastStepFrame = Time.frameCount;
			co.waitFor = null;
			while (!co.done)
			{
				if (co.owner.destroyed) { co.done = true; return; }
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitFor = y;
				if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		// ---- destroy ----

		internal static void DestroyNow(Object obj)
		{
			// Destroying a Transform does nothing and logs nothing here, whereas Unity logs an
			// error saying a Transform cannot be destroyed.
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject g)
			{
				var all = new List<GameObject>();
				Gather(g, all);
				if (g.IsLive && g.activeInHierarchy)
					foreach (var o in all)
						if (o.activeInHierarchy)
							foreach (var c in o.components.ToArray())
								if (c is Behaviour b && b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
				foreach (var o in all)
					foreach (var c in o.components.ToArray())
						if (c is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
				g.tr.parentTr?.children.Remove(g.tr);
				foreach (var o in all)
				{
					foreach (var c in o.components) Forget(c);
					o.destroyed = true;
					objects.Remove(o);
				}
			}
			else if (obj is Component c && !(obj is Transform))
			{
				if (c is Behaviour b)
				{
					if (b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
					if (b.awoken) Call(b, "OnDestroy");
				}
				Forget(c);
				c.go.components.Remove(c);
			}
			else if (!(obj is Transform)) obj.destroyed = true;
		}

		static void Gather(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (var ch in g.tr.children) Gather(ch.go, all);
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				foreach (var co in coroutines) if (co.owner == mb) co.done = true;
				invokes.RemoveAll(i => i.owner == mb);
			}
		}
	}
}
