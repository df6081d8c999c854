using UnityEngine;

public class EntityLight : MonoBehaviour
{
	private Light light;

	/// <summary>
	///     Since the entities fade in, the intensity should also not be the full size from the beginning
	/// </summary>
	private float targetIntensity;

	/// <summary>
	///     The entity the light is attached to
	/// </summary>
	private AbstractShape shape;

	#region Unity

	private void Awake()
	{
		light = GetComponent<Light>();
		// Disabled and at zero intensity until an owner turns it on; Update needs Initialize to
		// have set a shape first.
		light.enabled = false;
		targetIntensity = light.intensity;
		light.intensity = 0;
	}

	private void Update()
	{
		// Intensity follows the shape's fade, so at half transparency the light is at half
		// strength.
		light.intensity = targetIntensity * shape.EffectiveTransparency;
	}

	#endregion

	public void Initialize(AbstractShape shape, float entityLightRangePerRadius)
	{
		this.shape = shape;
		light.color = shape.DefaultOutlineColor;
		// Range grows with the shape size: radius 2 with 3 per radius gives 6.
		light.range = shape.BoundingRadius * entityLightRangePerRadius;
		transform.parent = shape.transform;
	}
}
