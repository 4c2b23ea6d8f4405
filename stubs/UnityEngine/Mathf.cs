// Stand-in for the Unity engine (UnityEngine.Mathf, Random): float maths with Unity's conventions.
using System;

namespace UnityEngine;

public struct Mathf {
	public const float PI = (float)Math.PI;
	public const float Deg2Rad = PI / 180f;
	public const float Rad2Deg = 180f / PI;

	public static float Abs(float f) { return Math.Abs(f); }
	public static int Abs(int value) { return Math.Abs(value); }
	public static float Sign(float f) { return f >= 0 ? 1 : -1; }
	public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
	public static float Sin(float f) { return (float)Math.Sin(f); }
	public static float Cos(float f) { return (float)Math.Cos(f); }
	public static float Asin(float f) { return (float)Math.Asin(f); }
	public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
	public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
	public static float Exp(float power) { return (float)Math.Exp(power); }
	public static float Log(float f) { return (float)Math.Log(f); }
	public static float Log10(float f) { return (float)Math.Log10(f); }
	public static float Floor(float f) { return (float)Math.Floor(f); }
	public static float Round(float f) { return (float)Math.Round(f); }
	public static float Min(float a, float b) { return a < b ? a : b; }
	public static int Min(int a, int b) { return a < b ? a : b; }
	public static float Max(float a, float b) { return a > b ? a : b; }
	public static int Max(int a, int b) { return a > b ? a : b; }

	public static float Min(params float[] values) {
		if (values.Length == 0) return 0;
		float m = values[0];
		foreach (float v in values) m = Min(m, v);
		return m;
	}

	public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
	public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
	public static float Clamp01(float value) { return Clamp(value, 0, 1); }
	public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0, length); }
}

public static class Random {
	static System.Random random = new System.Random();

	public static void InitState(int seed) {
		// A seed gives System.Random's sequence in this stub, not the numbers Unity's own
		// generator gives for the same seed.
		random = new System.Random(seed);
	}

	// 0 to 1, both ends included.
	public static float value {
		get { return (float)(random.Next(0, 16777217) / 16777216.0); }
	}

	public static float Range(float min, float max) {
		return min + (max - min) * value;
	}

	// The maximum is excluded.
	public static int Range(int min, int max) {
		return max <= min ? min : random.Next(min, max);
	}
}
