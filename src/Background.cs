/*
 * Abstract base for a generated background. Refresh takes the shared BackgroundSupport instance,
 * hides its default display, and applies the serialized camera configuration to its background
 * camera. It then runs the subclass's RefreshInternal and refreshes every
 * BackgroundPartRefreshable on the same GameObject. Awake calls Refresh, so a background is built
 * once when it loads.
 */
using UnityEngine;

public abstract class Background : MonoBehaviour
{
	[SerializeField]
	private CameraConfiguration cameraConfiguration;
	
	[SerializeField]
	private bool worksInEditMode = true;
	
	[SerializeField]
	private bool autoRefreshOnChange = true;
	
	[SerializeField]
	protected BackgroundColorGeneratorRange colorGenerator;
	
	protected BackgroundSupport support;
	
	public bool WorksInEditMode
	{
		get
		{
			return worksInEditMode;
		}
	}	
	
	public bool AutoRefreshOnChange
	{
		get
		{
			return autoRefreshOnChange;
		}
	}
	
	public Color Color
	{
		get
		{
			return colorGenerator.BaseColor;
		}
	}

	
	protected virtual void Awake()
	{
		Refresh();
	}
	
	
	protected virtual void Update()
	{
	}

	
	public void Refresh()
	{
		support = BackgroundSupport.Instance;
		support.HideDefaultDisplay();

		cameraConfiguration.ApplyToCamera( support.BackgroundCamera );
	
		RefreshInternal();
		
		// These parts are refreshed only after RefreshInternal has finished.
		var parts = GetComponents<BackgroundPartRefreshable>();
		for( int i = 0; i < parts.Length; i ++ )
		{
			parts[ i ].Refresh();
		}
	}
	
	protected abstract void RefreshInternal();
}
