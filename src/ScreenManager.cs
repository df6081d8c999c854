using System;
using UnityEngine;

/// <summary>
/// Screen-related values for the scripts: the world play area seen by the main camera, the UI
/// scaling, and events when the screen size changes.
/// </summary>
public class ScreenManager : SingletonMonoBehaviour<ScreenManager>
{
	public event Action EventAspectRatioChanged;
	public event Action EventScreenSizeChanged;

	private int lastWidth;
	private int lastHeight;

	/// <summary>
	/// The world area between the screen corners, on the plane z = 0.
	/// </summary>
	public Rect Rect
	{
		get
		{
			Camera camera = Camera.main;
			float distance = -camera.transform.position.z;
			Vector3 min = camera.ScreenToWorldPoint(new Vector3(0, 0, distance));
			Vector3 max = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, distance));
			return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		}
	}

	/// <summary>
	/// Pixels per UI unit. Layouts place things at [0,1] x UIScaling with y = 1 at the bottom edge,
	/// so this is the screen height.
	/// </summary>
	public float UIScaling
	{
		get
		{
			return Screen.height;
		}
	}

	private void Awake()
	{
		lastWidth = Screen.width;
		lastHeight = Screen.height;
	}

	private void Update()
	{
		if (Screen.width == lastWidth && Screen.height == lastHeight)
		{
			return;
		}
		bool aspectRatioChanged = Screen.width * lastHeight != Screen.height * lastWidth;
		lastWidth = Screen.width;
		lastHeight = Screen.height;
		if (EventScreenSizeChanged != null)
		{
			EventScreenSizeChanged();
		}
		if (aspectRatioChanged && EventAspectRatioChanged != null)
		{
			EventAspectRatioChanged();
		}
	}
}
