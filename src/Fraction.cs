/*
 * Serializable pair of factor over divider whose Value gives the quotient, or zero instead of
 * dividing when the divider is zero.
 */
using System;
using UnityEngine;

[Serializable]
public class Fraction
{
	[SerializeField]
	private float factor;
	[SerializeField]
	private float divider = 1.0f;

	public Fraction ()
	{
	}

	public Fraction (float factor, float divider)
	{
		this.factor = factor;
		this.divider = divider;
	}

	public float Factor {
		get {
			return factor;
		}
	}

	public float Divider {
		get {
			return divider;
		}
	}

	public float Value {
		get {
			return (divider == 0.0f) ? 0.0f : factor/divider;
		}
	}

}
