// Stand-in for the Unity engine: Light (values only)
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public Color color { get; set; }
		public float intensity { get; set; } = 1f;
		public float range { get; set; }
	}
}
