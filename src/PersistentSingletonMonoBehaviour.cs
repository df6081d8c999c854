using UnityEngine;

/// <summary>
/// Base of the singletons that live across scenes. Every scene holds a copy: the first one to wake
/// survives scene loads, and a copy in a newly loaded scene is dropped, which tells the survivor
/// that the scene switched.
/// </summary>
public abstract class PersistentSingletonMonoBehaviour<T> : MonoBehaviour where T : PersistentSingletonMonoBehaviour<T>
{
	private static T survivor;
	private static T found;

	/// <summary>
	/// The surviving instance; before any instance has woken, the one in the scene.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (survivor != null)
			{
				return survivor;
			}
			if (found == null)
			{
				found = FindObjectOfType<T>();
				if (found == null)
				{
					Debug.LogError("No " + typeof(T).Name + " in the scene.");
				}
			}
			return found;
		}
	}

	/// <summary>
	/// Protected rather than private so the message is found on the subclasses, which declare no
	/// Awake of their own.
	/// </summary>
	protected void Awake()
	{
		if (survivor != null && survivor != this)
		{
			// Deactivated first, so the dropped copy gets no further messages before it is gone.
			gameObject.SetActive(false);
			Destroy(gameObject);
			survivor.OnFirstLoadOrSwitch();
			return;
		}
		survivor = (T)this;
		DontDestroyOnLoad(gameObject);
		OnFirstLoad();
		OnFirstLoadOrSwitch();
	}

	/// <summary>
	/// Runs once, on the surviving instance.
	/// </summary>
	protected virtual void OnFirstLoad()
	{
	}

	/// <summary>
	/// Runs after the first load and after each scene load.
	/// </summary>
	protected virtual void OnFirstLoadOrSwitch()
	{
	}
}
