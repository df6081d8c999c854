using System;
using UnityEngine;

/// <summary>
/// Easing in the (time, start, change, duration) form: time 0 gives start, time equal to duration
/// gives start + change, and the ease decides the way in between.
/// </summary>
public static class Ease
{
	private const float BackOvershoot = 1.70158f;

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
				return Mathf.Pow(t, 2);
			case EaseType.EaseInCubic:
				return Mathf.Pow(t, 3);
			case EaseType.EaseOutCubic:
				return 1 - Mathf.Pow(1 - t, 3);
			case EaseType.EaseOutBack:
				return 1 + (t - 1) * (t - 1) * ((BackOvershoot + 1) * (t - 1) + BackOvershoot);
			default:
				throw new ArgumentOutOfRangeException("ease", ease, null);
		}
	}
}
