// Stand-in for the Unity engine: Event (the GUI event of the frame, seen in OnGUI)
namespace UnityEngine
{
	public sealed class Event
	{
		// Set only while OnGUI runs, as in Unity.
		public static Event current { get; internal set; }

		public KeyCode keyCode { get; set; }
	}
}
