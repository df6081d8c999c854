// Stand-in for the Unity engine: Gradient, colour and alpha keys blended linearly over 0..1
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	/// <summary>
	/// Keys are always blended linearly; Unity's Gradient also has a mode property that can hold
	/// each key's colour without blending.
	/// </summary>
	[Serializable]
	public class Gradient
	{
		// A new gradient is plain white, as Unity's.
		private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		// Both return and take copies, sorted by time.
		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set { m_ColorKeys = Sorted(value, k => k.time); }
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set { m_AlphaKeys = Sorted(value, k => k.time); }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_ColorKeys.Length;
			if (n > 0)
			{
				int i = Segment(n, time, k => m_ColorKeys[k].time);
				if (i < 0)
					c = m_ColorKeys[0].color;
				else if (i >= n - 1)
					c = m_ColorKeys[n - 1].color;
				else
					c = Color.Lerp(m_ColorKeys[i].color, m_ColorKeys[i + 1].color, Fraction(m_ColorKeys[i].time, m_ColorKeys[i + 1].time, time));
			}
			float a = 1f;
			n = m_AlphaKeys.Length;
			if (n > 0)
			{
				int i = Segment(n, time, k => m_AlphaKeys[k].time);
				if (i < 0)
					a = m_AlphaKeys[0].alpha;
				else if (i >= n - 1)
					a = m_AlphaKeys[n - 1].alpha;
				else
					a = Mathf.Lerp(m_AlphaKeys[i].alpha, m_AlphaKeys[i + 1].alpha, Fraction(m_AlphaKeys[i].time, m_AlphaKeys[i + 1].time, time));
			}
			c.a = a;
			return c;
		}

		// Index of the last key at or before t (-1 if t is before the first key).
		private static int Segment(int count, float t, Func<int, float> timeOf)
		{
			int i = -1;
			while (i + 1 < count && timeOf(i + 1) <= t)
				i++;
			return i;
		}

		private static float Fraction(float t0, float t1, float t) { return t1 > t0 ? (t - t0) / (t1 - t0) : 0f; }

		private static T[] Sorted<T>(T[] keys, Func<T, float> timeOf)
		{
			T[] copy = keys == null ? new T[0] : (T[])keys.Clone();
			Array.Sort(copy, (p, q) => timeOf(p).CompareTo(timeOf(q)));
			return copy;
		}
	}
}
