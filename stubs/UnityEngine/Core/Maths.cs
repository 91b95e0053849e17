// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 one => new Vector2(1, 1);
		public static Vector2 up => new Vector2(0, 1);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public override string ToString() => $"({x:F1}, {y:F1})";
	}

	public struct Vector2Int
	{
		public int x, y;
		public Vector2Int(int x, int y) { this.x = x; this.y = y; }
		public override string ToString() => $"({x}, {y})";
	}

	public struct Vector3
	{
		// Lengths are metres: points closer than a micrometre are the same place, and a vector
		// shorter than that has no direction worth keeping.
		const float Micrometre = 1e-6f;
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => MathF.Sqrt(sqrMagnitude);
		/// <summary>
		/// A vector shorter than a micrometre comes out as zero here. Unity's cut-off is larger,
		/// 1e-5, so vectors between the two lengths are normalized in this stub but come out as
		/// zero in Unity.
		/// </summary>
		public Vector3 normalized { get { float m = magnitude; return m > Micrometre ? this / m : zero; } }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		/// <summary>
		/// Points within a micrometre count as equal here, a tolerance ten times tighter than
		/// Unity's 1e-5, so vectors that Unity calls equal can be unequal here. Equals, as in
		/// Unity, still compares exactly.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < Micrometre * Micrometre;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
		internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;
		public static float Angle(Vector3 a, Vector3 b)
		{
			// A zero vector points nowhere: it makes no angle.
			float d = MathF.Sqrt(a.sqrMagnitude * b.sqrMagnitude);
			if (d == 0f) return 0f;
			return MathF.Acos(Mathf.Clamp(Dot(a, b) / d, -1f, 1f)) * Mathf.Rad2Deg;
		}
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
		{
			float vx = velocity.x, vy = velocity.y, vz = velocity.z;
			var r = new Vector3(Mathf.SmoothDamp(current.x, target.x, ref vx, smoothTime), Mathf.SmoothDamp(current.y, target.y, ref vy, smoothTime), Mathf.SmoothDamp(current.z, target.z, ref vz, smoothTime));
			velocity = new Vector3(vx, vy, vz);
			return r;
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		internal static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			float h = angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h));
		}
		// Applied z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

		public Vector3 eulerAngles
		{
			get
			{
				float sx = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
				float ex = MathF.Asin(sx), ey, ez;
				if (MathF.Abs(sx) < 0.99999f)
				{
					ey = MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					ez = MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					ey = MathF.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
			}
		}
		static float Wrap(float a) { a %= 360f; if (a < 0) a += 360f; return a >= 359.9999f ? 0f : a; }

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var u = new Vector3(q.x, q.y, q.z);
			var t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		Quaternion Normalized()
		{
			float m = MathF.Sqrt(Dot(this, this));
			return m < 1e-8f ? identity : new Quaternion(x / m, y / m, z / m, w / m);
		}

		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			var f = forward.normalized;
			if (f.sqrMagnitude < 1e-10f) return identity;
			var r = Vector3.Cross(up, f);
			if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(MathF.Abs(f.x) < 0.9f ? Vector3.right : Vector3.forward, f);
			r = r.normalized;
			var u = Vector3.Cross(f, r);
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float tr = m00 + m11 + m22;
			Quaternion q;
			if (tr > 0) { float s = MathF.Sqrt(tr + 1f) * 2f; q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
			else if (m00 > m11 && m00 > m22) { float s = MathF.Sqrt(1f + m00 - m11 - m22) * 2f; q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
			else if (m11 > m22) { float s = MathF.Sqrt(1f + m11 - m00 - m22) * 2f; q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
			else { float s = MathF.Sqrt(1f + m22 - m00 - m11) * 2f; q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
			return q.Normalized();
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float d = Dot(a, b);
			if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
			if (d > 0.9995f) return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).Normalized();
			float th = MathF.Acos(d), sn = MathF.Sin(th);
			float wa = MathF.Sin((1 - t) * th) / sn, wb = MathF.Sin(t * th) / sn;
			return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
		}
		public override string ToString() => $"({x:F5}, {y:F5}, {z:F5}, {w:F5})";
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = MathF.PI / 180f;
		public const float Rad2Deg = 180f / MathF.PI;
		public static float Abs(float f) => MathF.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Sin(float f) => MathF.Sin(f);
		public static float Floor(float f) => MathF.Floor(f);
		public static int RoundToInt(float f) => (int)MathF.Round(f);
		public static float Max(float a, float b) => a > b ? a : b;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0f, 1f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		// What is left of t after taking out whole lengths, counted up from 0: always in [0, length).
		public static float Repeat(float t, float length)
		{
			float left = t % length;
			if (left < 0f) left += length;
			return left < length ? left : 0f;
		}
		// Eases from one value to the other along the cubic that sets off and arrives with no speed.
		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			return from + (to - from) * t * t * (3f - 2f * t);
		}
		/// <summary>
		/// Follows target like a critically damped spring that settles in about smoothTime. With
		/// w = 2 / smoothTime, the gap x = current - target and its speed v obey x'' = -2w x' - w² x,
		/// whose solution over a step dt is x(dt) = (x + (v + w x) dt) e^(-w dt) and
		/// v(dt) = (v - w (v + w x) dt) e^(-w dt). A step that would carry past the target stops on it.
		/// </summary>
		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime)
		{
			float dt = Time.deltaTime;
			if (dt <= 0f) return current;
			// Unity raises a smoothTime below 0.0001 to 0.0001 and keeps the speed it computes.
			// This stub instead jumps straight to the target and zeroes velocity for any
			// smoothTime of zero or less.
			if (smoothTime <= 0f) { velocity = 0f; return target; }
			float w = 2f / smoothTime, gap = current - target, push = velocity + w * gap;
			// The decay is the exact exponential, where Unity uses a cubic approximation of it, so
			// the path differs slightly from Unity's. There is also no maxSpeed parameter as there
			// is in Unity.
			float fade = MathF.Exp(-w * dt), next = (gap + push * dt) * fade;
			if (next * gap < 0f) { velocity = 0f; return target; }
			velocity = (velocity - w * push * dt) * fade;
			return target + next;
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color green => new Color(0, 1, 0);
	}

	public static class ColorUtility
	{
		static int B(float f) => (int)MathF.Round(Mathf.Clamp01(f) * 255f);
		public static string ToHtmlStringRGBA(Color c) => $"{B(c.r):X2}{B(c.g):X2}{B(c.b):X2}{B(c.a):X2}";
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Random
	{
		internal static System.Random rng = new System.Random();
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		/// <summary>
		/// NextDouble stays below 1, so max itself is never returned, unlike Unity, whose float
		/// Range can return either end. For example, Range(0, 4) gives results in [0, 4).
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static float value => (float)rng.NextDouble();
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), t = Range(0f, 2f * MathF.PI), r = MathF.Sqrt(1f - z * z);
				return new Vector3(r * MathF.Cos(t), r * MathF.Sin(t), z);
			}
		}
		public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);
		public static Quaternion rotation
		{
			get
			{
				float u1 = value, u2 = value * 2f * MathF.PI, u3 = value * 2f * MathF.PI;
				float a = MathF.Sqrt(1f - u1), b = MathF.Sqrt(u1);
				return new Quaternion(a * MathF.Sin(u2), a * MathF.Cos(u2), b * MathF.Sin(u3), b * MathF.Cos(u3));
			}
		}
	}
}
