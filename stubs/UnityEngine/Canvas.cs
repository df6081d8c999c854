// Stand-in for the Unity engine: Canvas (a placeholder component)
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
	}
}
