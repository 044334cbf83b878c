// Stand-in for the Unity engine (UnityEngine): math structs, Mathf and Random.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;
		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
		public static Vector2 zero
		{
			get { return new Vector2(0, 0); }
		}
		public override bool Equals(object o)
		{
			return o is Vector2 v && x == v.x && y == v.y;
		}
		public override int GetHashCode()
		{
			return HashCode.Combine(x, y);
		}
		public override string ToString()
		{
			return $"({x:F1}, {y:F1})";
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			z = 0;
		}
		public static Vector3 zero
		{
			get { return new Vector3(0, 0, 0); }
		}
		public static Vector3 one
		{
			get { return new Vector3(1, 1, 1); }
		}
		public static Vector3 up
		{
			get { return new Vector3(0, 1, 0); }
		}
		public static Vector3 right
		{
			get { return new Vector3(1, 0, 0); }
		}
		public static Vector3 forward
		{
			get { return new Vector3(0, 0, 1); }
		}
		public float magnitude
		{
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}
		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}
		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}
		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}
		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}
		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}
		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
		public static Vector3 operator *(float d, Vector3 a)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
		public static Vector3 operator /(Vector3 a, float d)
		{
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}
		public static bool operator ==(Vector3 a, Vector3 b)
		{
			return (a - b).sqrMagnitude < 1e-10f;
		}
		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !(a == b);
		}
		public override bool Equals(object o)
		{
			return o is Vector3 v && x == v.x && y == v.y && z == v.z;
		}
		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, z);
		}
		public override string ToString()
		{
			return $"({x:F1}, {y:F1}, {z:F1})";
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;
		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		public static Quaternion identity
		{
			get { return new Quaternion(0, 0, 0, 1); }
		}
		const float Deg = (float)(Math.PI / 180);
		// Unity order: rotate about z, then x, then y
		public static Quaternion Euler(float ex, float ey, float ez)
		{
			return AngleAxis(ey, Vector3.up) * AngleAxis(ex, Vector3.right) * AngleAxis(ez, Vector3.forward);
		}
		public static Quaternion Euler(Vector3 e)
		{
			return Euler(e.x, e.y, e.z);
		}
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			float h = angle * Deg / 2;
			float s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}
		public static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}
		public Vector3 eulerAngles
		{
			get
			{
				float sx = 2 * (w * x - y * z);
				float ex = Math.Abs(sx) >= 1 ? 90 * Math.Sign(sx) : (float)Math.Asin(sx) / Deg;
				float ey = (float)Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y)) / Deg;
				float ez = (float)Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z)) / Deg;
				return new Vector3(Norm(ex), Norm(ey), Norm(ez));
			}
			set { this = Euler(value); }
		}
		static float Norm(float a)
		{
			a %= 360;
			if (a < 0)
			{
				a += 360;
			}
			return Math.Abs(a) < 1e-4f || Math.Abs(a - 360) < 1e-4f ? 0 : a;
		}
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var u = new Vector3(q.x, q.y, q.z);
			var t = 2 * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
		public static bool operator ==(Quaternion a, Quaternion b)
		{
			// Because the absolute dot product is tested, q and -q also count as equal here;
			// Unity's operator compares the plain dot product with 1 minus 1e-6, so it does not
			// treat them as equal.
			return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.999999f;
		}
		public static bool operator !=(Quaternion a, Quaternion b)
		{
			return !(a == b);
		}
		public override bool Equals(object o)
		{
			// Equals uses the same tolerance as == here, unlike Unity, whose Quaternion.Equals
			// compares the four components exactly.
			return o is Quaternion q && this == q;
		}
		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, z, w);
		}
		public override string ToString()
		{
			return $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;
		public Color(float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		public static Color white
		{
			get { return new Color(1, 1, 1); }
		}
		public static Color black
		{
			get { return new Color(0, 0, 0); }
		}
		public static Color red
		{
			get { return new Color(1, 0, 0); }
		}
		public static bool operator ==(Color x, Color y)
		{
			// Colors compare exactly here, unlike Unity, whose Color == tolerates tiny differences
			// by comparing the colors as Vector4 values.
			return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		}
		public static bool operator !=(Color x, Color y)
		{
			return !(x == y);
		}
		public override bool Equals(object o)
		{
			return o is Color c && this == c;
		}
		public override int GetHashCode()
		{
			return HashCode.Combine(r, g, b, a);
		}
		public override string ToString()
		{
			return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;
		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;
		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
		public static bool operator ==(Rect a, Rect b)
		{
			return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		}
		public static bool operator !=(Rect a, Rect b)
		{
			return !(a == b);
		}
		public override bool Equals(object o)
		{
			return o is Rect r && this == r;
		}
		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, width, height);
		}
		public override string ToString()
		{
			return $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;
		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size / 2;
		}
		public Vector3 size
		{
			get { return extents * 2; }
			set { extents = value / 2; }
		}
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public static float Clamp(float v, float min, float max)
		{
			return v < min ? min : v > max ? max : v;
		}
		public static int Clamp(int v, int min, int max)
		{
			return v < min ? min : v > max ? max : v;
		}
		public static float Clamp01(float v)
		{
			return Clamp(v, 0, 1);
		}
		public static float Abs(float v)
		{
			return Math.Abs(v);
		}
		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}
		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}
		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}
		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}
		public static float Ceil(float v)
		{
			return (float)Math.Ceiling(v);
		}
		public static int CeilToInt(float v)
		{
			return (int)Math.Ceiling(v);
		}
		public static int RoundToInt(float v)
		{
			return (int)Math.Round(v, MidpointRounding.ToEven);
		}
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static void InitState(int seed)
		{
			// A given seed produces a different sequence here than in Unity, which uses its own
			// generator rather than System.Random.
			rng = new System.Random(seed);
		}
		public static int Range(int min, int max)
		{
			return max <= min ? min : rng.Next(min, max);
		}
		public static float Range(float min, float max)
		{
			// NextDouble stays below 1, so max itself is never returned, unlike Unity, whose float
			// Range includes max.
			return min + (float)rng.NextDouble() * (max - min);
		}
	}
}
