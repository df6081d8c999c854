using UnityEngine;

/// <summary>
/// Base of the scene singletons. The instance is looked up lazily, so it can be reached before its
/// own Awake has run; subclasses keep their own Awake, so nothing here relies on one.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	/// <summary>
	/// Null when the scene has none: callers such as TournamentManager and WidgetSwitchBackToBoothMode
	/// check for a manager that only one of the scenes holds.
	/// </summary>
	public static T Instance
	{
		get { return InstanceOptional; }
	}

	/// <summary>
	/// Null when the scene has no instance. A cached instance that was destroyed, for example by a
	/// scene load, is looked up again.
	/// </summary>
	public static T InstanceOptional
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}
}
