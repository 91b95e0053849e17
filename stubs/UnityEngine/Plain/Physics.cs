// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Impulse }

	public struct Ray
	{
		internal Vector3 origin, direction;
		internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public struct Bounds
	{
		public Vector3 center, size;
	}

	public struct LayerMask
	{
		internal int value;
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	// Queries test the enabled solid colliders of the active, live objects (not a concave mesh): trigger
	// zones only send trigger messages, so a zone in front of a door never takes the interaction ray. A layer mask
	// lets a collider count when its object's layer bit is set.
	public static class Physics
	{
		const int AllLayers = ~0;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Cast(origin, direction, out hitInfo, Mathf.Infinity, AllLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Cast(origin, direction, out hitInfo, maxDistance, AllLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Cast(origin, direction, out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { return Cast(start, end - start, out hitInfo, (end - start).magnitude, layerMask); }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return Overlapping(new Shape { center = position, rotation = Quaternion.identity, radius = radius }, AllLayers); }
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) { return OverlapBox(center, halfExtents, Quaternion.identity, AllLayers); }
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) { return Overlapping(new Shape { center = center, rotation = orientation, half = halfExtents }, layerMask); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
		// Shapes are read from the transforms at each query, so there is nothing to bring up to date.
		public static void SyncTransforms() { }

		static List<Collider> Live(int layerMask, bool triggers = false)
		{
			var r = new List<Collider>();
			foreach (var go in EngineLoop.objects)
				if (go.IsLive && go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
					foreach (var c in go.components)
						if (c is Collider col && col.enabled && !c.destroyed && (triggers || !col.isTrigger) && !(col is MeshCollider mesh && !mesh.convex)) r.Add(col);
			return r;
		}

		// The nearest collider along the ray; one that holds the ray's start is passed through.
		static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			var v = direction.normalized;
			if (v.sqrMagnitude == 0f) return false;
			bool found = false;
			foreach (var c in Live(layerMask))
			{
				float t = c.WorldShape().Enter(origin, v, out var normal);
				if (t < 0f || t > maxDistance || (found && t >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit { point = origin + v * t, normal = normal, distance = t, collider = c };
				found = true;
			}
			return found;
		}

		static Collider[] Overlapping(Shape area, int layerMask)
		{
			return Live(layerMask).FindAll(c => area.Overlaps(c.WorldShape())).ToArray();
		}

		// ---- trigger messages ----

		internal static HashSet<(Collider mover, Collider trigger)> touching = new HashSet<(Collider, Collider)>();

		static bool Alive(Collider c) { return c != null && c.enabled && c.gameObject.IsLive && c.gameObject.activeInHierarchy; }

		/// <summary>
		/// A collider on an object with a CharacterController or a Rigidbody that starts or stops
		/// overlapping a trigger collider sends OnTriggerEnter/OnTriggerExit to both objects, each
		/// given the other's collider. A pair whose collider is destroyed, disabled or deactivated
		/// is dropped without an exit.
		/// </summary>
		internal static void SendTriggerMessages()
		{
			var all = Live(AllLayers, true);
			var now = new HashSet<(Collider, Collider)>();
			foreach (var m in all)
			{
				if (m.GetComponent<CharacterController>() == null && m.GetComponent<Rigidbody>() == null) continue;
				var shape = m.WorldShape();
				foreach (var t in all)
					if (t.isTrigger && t.gameObject != m.gameObject && !now.Contains((t, m)) && shape.Overlaps(t.WorldShape()))
						now.Add((m, t));
			}
			var before = touching;
			touching = now;
			foreach (var p in now)
				if (!before.Contains(p)) Tell("OnTriggerEnter", p);
			foreach (var p in before)
				if (!now.Contains(p) && Alive(p.mover) && Alive(p.trigger)) Tell("OnTriggerExit", p);
		}

		static void Tell(string message, (Collider mover, Collider trigger) p)
		{
			EngineLoop.SendMessage(p.trigger.gameObject, message, p.mover);
			if (p.mover != null) EngineLoop.SendMessage(p.mover.gameObject, message, p.trigger);
		}
	}

	/// <summary>
	/// A collider's shape in world space: a box (center, rotation, half extents) or, with a radius,
	/// every point within the radius of a segment that runs half.y each way along the rotated up
	/// axis (a capsule; a sphere when half.y is 0).
	/// </summary>
	struct Shape
	{
		public Vector3 center, half;
		public Quaternion rotation;
		public float radius;

		bool Round { get { return radius > 0f; } }
		Vector3 Tip { get { return center + rotation * new Vector3(0f, half.y, 0f); } }
		Vector3 Tail { get { return center - rotation * new Vector3(0f, half.y, 0f); } }

		// The point of the box, segment or point at the heart of the shape that is nearest to p.
		Vector3 Nearest(Vector3 p)
		{
			var l = Quaternion.Inverse(rotation) * (p - center);
			l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
			return center + rotation * l;
		}

		float Gap(Vector3 p) { return (Nearest(p) - p).magnitude; }

		/// <summary>How far the shape reaches from its center along the unit direction n.</summary>
		internal float Reach(Vector3 n)
		{
			var l = Quaternion.Inverse(rotation) * n;
			return Mathf.Abs(l.x) * half.x + Mathf.Abs(l.y) * half.y + Mathf.Abs(l.z) * half.z + radius;
		}

		internal bool Overlaps(Shape o)
		{
			if (!Round && !o.Round) return BoxesOverlap(this, o);
			var round = Round ? this : o;
			var other = Round ? o : this;
			if (round.half.y == 0f) return other.Gap(round.center) <= round.radius + other.radius;
			// Along a segment, the distance to a convex set has a single valley: narrow in on it by thirds.
			Vector3 a = round.Tail, b = round.Tip;
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 40; i++)
			{
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				if (other.Gap(Vector3.Lerp(a, b, m1)) <= other.Gap(Vector3.Lerp(a, b, m2))) hi = m2; else lo = m1;
			}
			return other.Gap(Vector3.Lerp(a, b, (lo + hi) / 2f)) <= round.radius + other.radius;
		}

		// Two boxes are apart exactly when some face direction of either, or some cross product of
		// one edge direction from each, separates their shadows on it.
		static bool BoxesOverlap(Shape a, Shape b)
		{
			Vector3[] ea = Edges(a.rotation), eb = Edges(b.rotation);
			var directions = new List<Vector3>(ea);
			directions.AddRange(eb);
			foreach (var u in ea)
				foreach (var w in eb)
				{
					var c = Vector3.Cross(u, w);
					if (c.sqrMagnitude > 1e-6f) directions.Add(c.normalized);
				}
			var d = b.center - a.center;
			foreach (var n in directions)
				if (Mathf.Abs(Vector3.Dot(d, n)) > a.Reach(n) + b.Reach(n)) return false;
			return true;
		}

		static Vector3[] Edges(Quaternion q) { return new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward }; }

		/// <summary>
		/// How far along the ray (o, unit v) it first enters the shape, with the surface's outward
		/// normal there; -1 when it misses or starts inside.
		/// </summary>
		internal float Enter(Vector3 o, Vector3 v, out Vector3 normal)
		{
			normal = Vector3.zero;
			if (!Round) return EnterBox(o, v, out normal);
			if (Gap(o) < radius) return -1f;
			float best = -1f;
			Consider(EnterBall(Tail, o, v, out var n1), n1, ref best, ref normal);
			Consider(EnterBall(Tip, o, v, out var n2), n2, ref best, ref normal);
			Consider(EnterSide(o, v, out var n3), n3, ref best, ref normal);
			return best;
		}

		static void Consider(float t, Vector3 n, ref float best, ref Vector3 normal)
		{
			if (t >= 0f && (best < 0f || t < best)) { best = t; normal = n; }
		}

		// In the box's own axes the ray crosses each pair of faces over an interval; it is in the
		// box where all three intervals meet, and enters through the face of the latest start.
		float EnterBox(Vector3 o, Vector3 v, out Vector3 normal)
		{
			normal = Vector3.zero;
			var back = Quaternion.Inverse(rotation);
			Vector3 lo = back * (o - center), lv = back * v;
			float enter = float.NegativeInfinity, leave = float.PositiveInfinity;
			var face = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float p = Axis(lo, i), s = Axis(lv, i), h = Axis(half, i);
				if (Mathf.Abs(s) < 1e-8f)
				{
					if (Mathf.Abs(p) > h) return -1f;
					continue;
				}
				float t1 = (-h - p) / s, t2 = (h - p) / s;
				if (MathF.Min(t1, t2) > enter) { enter = MathF.Min(t1, t2); face = Unit(i, s > 0f ? -1f : 1f); }
				leave = MathF.Min(leave, Mathf.Max(t1, t2));
			}
			if (enter > leave || enter < 0f) return -1f;
			normal = rotation * face;
			return enter;
		}

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
		static Vector3 Unit(int i, float sign) { return new Vector3(i == 0 ? sign : 0f, i == 1 ? sign : 0f, i == 2 ? sign : 0f); }

		float EnterBall(Vector3 c, Vector3 o, Vector3 v, out Vector3 normal)
		{
			normal = Vector3.zero;
			var oc = o - c;
			float b = Vector3.Dot(oc, v), disc = b * b - (oc.sqrMagnitude - radius * radius);
			if (disc < 0f) return -1f;
			float t = -b - MathF.Sqrt(disc);
			if (t < 0f) return -1f;
			normal = (o + v * t - c) / radius;
			return t;
		}

		// The round side between the two end balls: the ray's distance from the axis, without the
		// part along the axis, reaches the radius.
		float EnterSide(Vector3 o, Vector3 v, out Vector3 normal)
		{
			normal = Vector3.zero;
			float length = 2f * half.y;
			if (length <= 0f) return -1f;
			var u = rotation * Vector3.up;
			var w = o - Tail;
			Vector3 wp = w - u * Vector3.Dot(w, u), vp = v - u * Vector3.Dot(v, u);
			float a = vp.sqrMagnitude, b = Vector3.Dot(wp, vp), disc = b * b - a * (wp.sqrMagnitude - radius * radius);
			if (a < 1e-10f || disc < 0f) return -1f;
			float t = (-b - MathF.Sqrt(disc)) / a, along = Vector3.Dot(w + v * t, u);
			if (t < 0f || along < 0f || along > length) return -1f;
			normal = (wp + vp * t) / radius;
			return t;
		}
	}

	// The shapes' data is local to the transform, as a scene or prefab holds it.
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		/// <summary>The world box, along the axes, that holds the shape.</summary>
		public Bounds bounds
		{
			get
			{
				var s = WorldShape();
				var reach = new Vector3(s.Reach(Vector3.right), s.Reach(Vector3.up), s.Reach(Vector3.forward));
				return new Bounds { center = s.center, size = reach * 2f };
			}
		}

		internal virtual Shape WorldShape() { return Box(Vector3.zero, Vector3.zero); }

		// The local data placed by the transform: its position, rotation and overall scale.
		internal Shape Box(Vector3 localCenter, Vector3 size)
		{
			var s = transform.lossyScale;
			var half = new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), Mathf.Abs(s.z * size.z)) / 2f;
			return new Shape { center = transform.TransformPoint(localCenter), rotation = transform.rotation, half = half };
		}

		// A capsule stands along the local up axis; its height counts the two round ends.
		internal Shape Capsule(float radius, float height)
		{
			var s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)), h = height * Mathf.Abs(s.y);
			return new Shape { center = transform.position, rotation = transform.rotation, half = new Vector3(0f, Mathf.Max(0f, h / 2f - r), 0f), radius = r };
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Shape WorldShape() { return Box(center, size); }
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f, height = 2f;
		internal override Shape WorldShape() { return Capsule(radius, height); }
	}

	// A mesh is not loaded: its local bounds stand for it. Convex, it is that solid box; concave, the
	// walls and openings of the mesh are not modelled, so queries and trigger messages pass it by.
	public class MeshCollider : Collider
	{
		public bool convex;
		public Bounds localBounds = new Bounds { size = Vector3.one };
		internal override Shape WorldShape() { return Box(localBounds.center, localBounds.size); }
	}

	// No physics: the ground is wherever the controller stands, so a downward motion is stopped there and it counts as grounded.
	public class CharacterController : Collider
	{
		public float radius = 0.5f, height = 2f;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }
		internal override Shape WorldShape() { return Capsule(radius, height); }
		public void Move(Vector3 motion)
		{
			isGrounded = motion.y <= 0f;
			if (isGrounded) motion.y = 0f;
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
		}
	}

	public class Rigidbody : Component
	{
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddTorque(Vector3 torque, ForceMode mode) { }
	}

	public class Collision
	{
		public Vector3 impulse;
	}

	public class ControllerColliderHit
	{
		public Collider collider;
	}
}
