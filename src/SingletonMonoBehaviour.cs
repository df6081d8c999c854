using UnityEngine;

/// <summary>
/// Base of the scene singletons. The instance is looked up lazily, so it can be reached before its
/// own Awake has run; subclasses keep their own Awake, so nothing here relies on one.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	/// <summary>
	/// Logs an error and gives null when the scene has no instance.
	/// </summary>
	public static T Instance
	{
		get
		{
			T result = InstanceOptional;
			if (result == null)
			{
				Debug.LogError("No " + typeof(T).Name + " in the scene.");
			}
			return result;
		}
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
