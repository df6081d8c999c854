using UnityEngine;

/**
 * An abstract background part for various background components.
 */
public abstract class BackgroundPartRefreshable : MonoBehaviour
{
	/**
	 * Refresh the background part.
	 */
	public abstract void Refresh();
}
