// Stand-in for Smart Localization: the scene's LanguageManager, reading keyed texts from one language file.
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// One per scene. The language file is resx-like XML:
/// &lt;root&gt;&lt;data name="Menu.Back"&gt;&lt;value&gt;Back&lt;/value&gt;&lt;/data&gt;...&lt;/root&gt;.
/// There is a single language, so OnChangeLanguage is never raised.
/// </summary>
public class LanguageManager : MonoBehaviour
{
	private static LanguageManager instance;

	[SerializeField]
	private TextAsset languageFile;

	private Dictionary<string, string> texts;

	public event ChangeLanguageEventHandler OnChangeLanguage;

	/// <summary>
	/// The scene's manager, found on first use, so callers may ask for it before its Awake ran.
	/// </summary>
	public static LanguageManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<LanguageManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The text for the key, with string.Format applied when args are given. A key the file lacks
	/// comes back as "#key#".
	/// </summary>
	public string Get(string key, params object[] args)
	{
		if (texts == null)
		{
			LoadTexts();
		}

		string text;
		if (!texts.TryGetValue(key, out text))
		{
			return "#" + key + "#";
		}
		return args.Length > 0 ? string.Format(text, args) : text;
	}

	private void LoadTexts()
	{
		texts = new Dictionary<string, string>();
		XmlDocument document = new XmlDocument();
		document.LoadXml(languageFile.text);
		foreach (XmlNode data in document.SelectNodes("/root/data"))
		{
			texts[data.Attributes["name"].Value] = data["value"].InnerText;
		}
	}
}
