using System;
using UnityEngine;

/// <summary>
/// A value that jumps to a new random pick from a range after random delays, e.g. an enemy's
/// speed. Call Initialize once, then Update every step (it counts Time.deltaTime).
/// </summary>
[Serializable]
public class RandomValueSwitcher
{
	[SerializeField]
	private BetweenFloat values = new BetweenFloat(1, 1);

	[SerializeField]
	private BetweenFloat switchDelay = new BetweenFloat(1, 1);

	private float currentValue;
	private Countdown switchCountdown;

	public float CurrentValue
	{
		get { return currentValue; }
	}

	public void Initialize()
	{
		currentValue = values.Random;
		switchCountdown = new Countdown(() => switchDelay.Random);
	}

	public void Update()
	{
		if (switchCountdown.Update())
		{
			currentValue = values.Random;
		}
	}
}
