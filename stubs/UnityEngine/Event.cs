// Stand-in for the Unity engine: Event (the GUI event of the frame, seen in OnGUI)
namespace UnityEngine
{
	public enum EventType
	{
		KeyDown = 4,
		Repaint = 7
	}

	public sealed class Event
	{
		// Set only while OnGUI runs, as in Unity.
		public static Event current { get; internal set; }

		public EventType type { get; set; }
		public KeyCode keyCode { get; set; }
	}
}
