// Stand-in for the Unity engine: PlayerPrefs, kept in one text file (GAME_PREFS), written on every change
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// One line per key: type, key and value separated by tabs; \ tab and line breaks escaped.
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) {
					values = new Dictionary<string, object>();
					if (File.Exists(Engine.PrefsPath)) {
						foreach (string line in File.ReadAllLines(Engine.PrefsPath)) {
							string[] parts = line.Split('\t');
							if (parts.Length == 3) {
								string value = Unescape(parts[2]);
								values[Unescape(parts[1])] = parts[0] == "int" ? int.Parse(value, CultureInfo.InvariantCulture)
									: parts[0] == "float" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
							}
						}
					}
				}
				return values;
			}
		}

		internal static void Forget() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }

		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		static void Set(string key, object value)
		{
			Values[key] = value;
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values) {
				string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				string shown = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(shown)).Append('\n');
			}
			// Rewrites the whole file on every Set, so each change is on disk at once, whereas
			// Unity keeps changes in memory until PlayerPrefs.Save or quitting.
			File.WriteAllText(Engine.PrefsPath, text.ToString());
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		static string Unescape(string s)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char next = s[++i];
					result.Append(next == 't' ? '\t' : next == 'r' ? '\r' : next == 'n' ? '\n' : next);
				} else {
					result.Append(s[i]);
				}
			}
			return result.ToString();
		}
	}
}
