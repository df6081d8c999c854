using System;
using UnityEngine;

/// <summary>
/// Counts a duration down to zero. Update returns true once the time has run out and keeps
/// returning true while it stays expired. A countdown built from a duration provider instead
/// restarts itself with a freshly read duration each time it runs out.
/// </summary>
public class Countdown
{
	private float time;
	private float timeLeft;
	private float timePassed;
	private Func<float> timeProvider;

	public Countdown(float time)
	{
		Reset(time);
	}

	/// <summary>
	/// The duration is read from timeProvider now and on every restart. The only caller passing a
	/// second argument passes null, and nothing reads it.
	/// </summary>
	public Countdown(Func<float> timeProvider, object unused = null)
	{
		this.timeProvider = timeProvider;
		Reset();
	}

	/// <summary>
	/// Setting it does not change the full duration, so Percent goes on relating to that.
	/// </summary>
	public float TimeLeft
	{
		get { return timeLeft; }
		set { timeLeft = value; }
	}

	/// <summary>
	/// Seconds counted down since the last reset.
	/// </summary>
	public float TimePassed
	{
		get { return timePassed; }
	}

	/// <summary>
	/// 0 right after a reset, 1 once run out; a zero duration counts as run out.
	/// </summary>
	public float Percent
	{
		get
		{
			if (time <= 0)
			{
				return 1;
			}
			return Mathf.Clamp01(1 - timeLeft / time);
		}
	}

	public bool ReachedZero
	{
		get { return timeLeft <= 0; }
	}

	public float PercentEased(EaseType ease)
	{
		return Ease.ChangeFloat(ease, Percent);
	}

	public float PercentLerp(float from, float to, EaseType ease)
	{
		return Ease.ChangeFloat(ease, Percent, from, to - from);
	}

	public Vector2 PercentLerp(Vector2 from, Vector2 to, EaseType ease)
	{
		// Unclamped, so eases that overshoot (Back, Elastic) overshoot the vectors too.
		return from + (to - from) * PercentEased(ease);
	}

	public bool Update()
	{
		return Update(Time.deltaTime);
	}

	public bool Update(float deltaTime)
	{
		if (timeLeft <= 0)
		{
			return true;
		}

		timeLeft -= deltaTime;
		timePassed += deltaTime;
		if (timeLeft > 0)
		{
			return false;
		}

		timeLeft = 0;
		if (timeProvider != null)
		{
			Reset();
		}
		return true;
	}

	public void Reset()
	{
		Reset(timeProvider != null ? timeProvider() : time);
	}

	public void Reset(float time)
	{
		this.time = time;
		timeLeft = time;
		timePassed = 0;
	}
}
