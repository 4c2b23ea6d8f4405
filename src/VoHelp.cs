using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class VoHelp {
	public static string AddCommas(int value) {
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	public static void Assert(bool condition, string message, UnityEngine.Object context) {
		if(!condition) {
			Debug.LogError(message, context);
		}
	}

	/// <summary>
	/// Eased move from `from` to `to` with an optional wind-up and overshoot. Over the first
	/// `backTime` of p the value backs up to `back`; over the last `overTime` it comes back from
	/// `over`; `back` and `over` are on the 0..1 scale of from..to. A time of 0 skips that part:
	/// Blerp(0, 1, p, 0, 1.1f, 0, 0.5f) rises to 1.1 by half way and settles at 1.
	/// </summary>
	public static float Blerp(float from, float to, float p, float back, float over, float backTime, float overTime) {
		float start = backTime > 0f ? back : 0f;
		float end = overTime > 0f ? over : 1f;
		float v;
		if(p < backTime) {
			v = Mathf.Lerp(0f, back, Smooth(p / backTime));
		} else if(p > 1f - overTime) {
			v = Mathf.Lerp(over, 1f, Smooth((p - (1f - overTime)) / overTime));
		} else {
			float mid = 1f - overTime - backTime;
			v = mid > 0f ? Mathf.Lerp(start, end, Smooth((p - backTime) / mid)) : end;
		}
		return from + (to - from) * v;
	}

	// Drops control characters.
	public static string CleanString(string text) {
		StringBuilder clean = new StringBuilder();
		foreach(char c in text) {
			if(!char.IsControl(c)) {
				clean.Append(c);
			}
		}
		return clean.ToString();
	}

	public static T[] Concat<T>(T[] first, T[] second) {
		T[] result = new T[first.Length + second.Length];
		first.CopyTo(result, 0);
		second.CopyTo(result, first.Length);
		return result;
	}

	// Unclamped inverse lerp; 0 when from equals to.
	public static float Delerp(float from, float to, float value) {
		if(from == to) {
			return 0f;
		}
		return (value - from) / (to - from);
	}

	public static Vector3 Delerp(Vector3 from, Vector3 to, Vector3 value) {
		return new Vector3(Delerp(from.x, to.x, value.x), Delerp(from.y, to.y, value.y), Delerp(from.z, to.z, value.z));
	}

	// Unclamped lerp.
	public static Vector3 FreeLerp(Vector3 from, Vector3 to, float p) {
		return new Vector3(from.x + (to.x - from.x) * p, from.y + (to.y - from.y) * p, from.z + (to.z - from.z) * p);
	}

	// Angle in degrees of the direction from `from` to `to`, counterclockwise from +x.
	public static float GetAngleDiff(Vector2 from, Vector2 to) {
		return (float)(Math.Atan2(to.y - from.y, to.x - from.x) * 180.0 / Math.PI);
	}

	public static string PrependZeroes(this int value, int digits) {
		return value.ToString(CultureInfo.InvariantCulture).PadLeft(digits, '0');
	}

	// Smoothstep on p clamped to 0..1, applied `times` times.
	public static float Smooth(float p, int times = 1) {
		p = Mathf.Clamp01(p);
		for(int i = 0; i < times; i++) {
			p = p * p * (3f - 2f * p);
		}
		return p;
	}

	// Eases out: fast start, slow finish, on p clamped to 0..1.
	public static float SmoothOut(float p) {
		p = Mathf.Clamp01(p);
		return 1f - (1f - p) * (1f - p);
	}

	public static Vector2 Vec2(float x, float y) {
		return new Vector2(x, y);
	}

	public static Vector3 Vec3(float x, float y, float z) {
		return new Vector3(x, y, z);
	}

	// Wraps into [min, max) as a true modulo, so values below min wrap too.
	public static int Wrap(this int value, int min, int max) {
		int range = max - min;
		return ((value - min) % range + range) % range + min;
	}

	public static float Wrap(float value, float min, float max) {
		float range = max - min;
		float wrapped = (value - min) % range;
		if(wrapped < 0f) {
			wrapped += range;
		}
		return wrapped + min;
	}
}
