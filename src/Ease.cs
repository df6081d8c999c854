using System;
using UnityEngine;

/// <summary>
/// Easing in the (time, start, change, duration) form: time 0 gives start, time equal to duration
/// gives start + change, and the ease decides the way in between.
/// </summary>
public static class Ease
{
	private const float BackOvershoot = 1.70158f;
	private const float BackOvershootInOut = BackOvershoot * 1.525f;
	private static readonly float ElasticPeriod = 2f * Mathf.PI / 3f;
	private static readonly float ElasticPeriodInOut = 2f * Mathf.PI / 4.5f;

	public static float ChangeFloat(EaseType ease, float time, float start = 0, float change = 1, float duration = 1)
	{
		return start + change * Evaluate(ease, time / duration);
	}

	/// <summary>
	/// The ease on 0..1, from 0 to 1.
	/// </summary>
	private static float Evaluate(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.Linear:
				return t;
			case EaseType.EaseInQuad:
				return In(t, 2);
			case EaseType.EaseOutQuad:
				return Out(t, 2);
			case EaseType.EaseInOutQuad:
				return InOut(t, 2);
			case EaseType.EaseInCubic:
				return In(t, 3);
			case EaseType.EaseOutCubic:
				return Out(t, 3);
			case EaseType.EaseInOutCubic:
				return InOut(t, 3);
			case EaseType.EaseInQuart:
				return In(t, 4);
			case EaseType.EaseOutQuart:
				return Out(t, 4);
			case EaseType.EaseInOutQuart:
				return InOut(t, 4);
			case EaseType.EaseInQuint:
				return In(t, 5);
			case EaseType.EaseOutQuint:
				return Out(t, 5);
			case EaseType.EaseInOutQuint:
				return InOut(t, 5);
			case EaseType.EaseInSine:
				return 1 - Mathf.Cos(t * Mathf.PI / 2);
			case EaseType.EaseOutSine:
				return Mathf.Sin(t * Mathf.PI / 2);
			case EaseType.EaseInOutSine:
				return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
			case EaseType.EaseInExpo:
				return t <= 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
			case EaseType.EaseOutExpo:
				return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
			case EaseType.EaseInOutExpo:
				if (t <= 0 || t >= 1)
				{
					return Mathf.Clamp01(t);
				}
				return t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, 10 - 20 * t)) / 2;
			case EaseType.EaseInCirc:
				return 1 - Mathf.Sqrt(1 - t * t);
			case EaseType.EaseOutCirc:
				return Mathf.Sqrt(1 - (t - 1) * (t - 1));
			case EaseType.EaseInOutCirc:
				return t < 0.5f
					? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2
					: (Mathf.Sqrt(1 - (2 - 2 * t) * (2 - 2 * t)) + 1) / 2;
			case EaseType.EaseInBack:
				return t * t * ((BackOvershoot + 1) * t - BackOvershoot);
			case EaseType.EaseOutBack:
				return 1 + (t - 1) * (t - 1) * ((BackOvershoot + 1) * (t - 1) + BackOvershoot);
			case EaseType.EaseInOutBack:
				return t < 0.5f
					? 4 * t * t * ((BackOvershootInOut + 1) * 2 * t - BackOvershootInOut) / 2
					: ((2 * t - 2) * (2 * t - 2) * ((BackOvershootInOut + 1) * (2 * t - 2) + BackOvershootInOut) + 2) / 2;
			case EaseType.EaseInElastic:
				if (t <= 0 || t >= 1)
				{
					return Mathf.Clamp01(t);
				}
				return -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((10 * t - 10.75f) * ElasticPeriod);
			case EaseType.EaseOutElastic:
				if (t <= 0 || t >= 1)
				{
					return Mathf.Clamp01(t);
				}
				return Mathf.Pow(2, -10 * t) * Mathf.Sin((10 * t - 0.75f) * ElasticPeriod) + 1;
			case EaseType.EaseInOutElastic:
				if (t <= 0 || t >= 1)
				{
					return Mathf.Clamp01(t);
				}
				return t < 0.5f
					? -Mathf.Pow(2, 20 * t - 10) * Mathf.Sin((20 * t - 11.125f) * ElasticPeriodInOut) / 2
					: Mathf.Pow(2, 10 - 20 * t) * Mathf.Sin((20 * t - 11.125f) * ElasticPeriodInOut) / 2 + 1;
			case EaseType.EaseInBounce:
				return 1 - BounceOut(1 - t);
			case EaseType.EaseOutBounce:
				return BounceOut(t);
			case EaseType.EaseInOutBounce:
				return t < 0.5f ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
			default:
				throw new ArgumentOutOfRangeException("ease", ease, null);
		}
	}

	private static float In(float t, int power)
	{
		return Mathf.Pow(t, power);
	}

	private static float Out(float t, int power)
	{
		return 1 - Mathf.Pow(1 - t, power);
	}

	private static float InOut(float t, int power)
	{
		return t < 0.5f ? In(2 * t, power) / 2 : 1 - In(2 - 2 * t, power) / 2;
	}

	/// <summary>
	/// Four parabolic hops, each lower than the one before, landing on 1.
	/// </summary>
	private static float BounceOut(float t)
	{
		const float strength = 7.5625f;
		const float step = 2.75f;
		if (t < 1 / step)
		{
			return strength * t * t;
		}
		if (t < 2 / step)
		{
			t -= 1.5f / step;
			return strength * t * t + 0.75f;
		}
		if (t < 2.5f / step)
		{
			t -= 2.25f / step;
			return strength * t * t + 0.9375f;
		}
		t -= 2.625f / step;
		return strength * t * t + 0.984375f;
	}
}
