/*
 * Holds inspector-tuned game constants on a scene singleton; stars per level defaults to five.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Constants : SingletonMonoBehaviour<Constants>
{
	[SerializeField]
	private int starsPerLevel = 5;

	#region Public properties

	public int StarsPerLevel {
		get
		{
			return starsPerLevel;
		}
	}

	#endregion
}
