// Stand-in for the Unity engine: Material and Shader (named property values, nothing is drawn)
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		Shader(string name) { this.name = name; }

		// Every name gives a placeholder shader, the same one each time.
		public static Shader Find(string name)
		{
			// Unity's Shader.Find gives null for a name it cannot find, but here no name ever
			// gives null.
			if (!shaders.TryGetValue(name, out Shader shader) || shader == null) {
				shader = shaders[name] = new Shader(name);
			}
			return shader;
		}
	}

	public sealed class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Shader shader { get; set; }

		public Texture mainTexture { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

		internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			copy.colors = new Dictionary<string, Color>(colors);
			return copy;
		}
	}
}
