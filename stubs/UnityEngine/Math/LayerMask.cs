// Stand-in for the Unity engine: LayerMask, a bit mask of layers
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		private int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }
	}
}
