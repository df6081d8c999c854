// Stand-in for the Unity engine: TextAsset (a text resource; set-ups make one from a string)
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}
}
