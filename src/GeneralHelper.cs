using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using LibNoise;
using LibNoiseUnity;
using UnityEngine;

/// <summary>
/// XML attribute readers with defaults, random picks and small value helpers.
/// </summary>
public static class GeneralHelper
{
	/// <summary>
	/// The attribute's text, or defaultValue when the node has no such attribute.
	/// </summary>
	public static string GetAttributeString(XmlNode node, string name, string defaultValue)
	{
		XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
		return attribute == null ? defaultValue : attribute.Value;
	}

	public static int GetAttributeInt(XmlNode node, string name, int defaultValue)
	{
		string value = GetAttributeString(node, name, null);
		return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
	}

	public static int? GetAttributeIntNullable(XmlNode node, string name, int? defaultValue)
	{
		string value = GetAttributeString(node, name, null);
		return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
	}

	public static float GetAttributeFloat(XmlNode node, string name, float defaultValue)
	{
		string value = GetAttributeString(node, name, null);
		return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Reads "true" or "false" in any case.
	/// </summary>
	public static bool GetAttributeBool(XmlNode node, string name, bool defaultValue)
	{
		string value = GetAttributeString(node, name, null);
		return value == null ? defaultValue : bool.Parse(value);
	}

	/// <summary>
	/// The text of the node's first child element with that name, or defaultValue without one.
	/// </summary>
	public static string GetElementString(XmlNode node, string name, string defaultValue)
	{
		XmlElement element = node[name];
		return element == null ? defaultValue : element.InnerText;
	}

	/// <summary>
	/// Each item between two quote strings, joined by separator; e.g. a, b with separator ", " and
	/// quote "'" gives 'a', 'b'. A null item gives an empty entry.
	/// </summary>
	public static string ToOneLineString<T>(IEnumerable<T> items, string separator, string quote)
	{
		return string.Join(separator, items.Select(item => quote + item + quote).ToArray());
	}

	public static T RandomElement<T>(this IList<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// A random point inside the rect shrunk by border on every side.
	/// </summary>
	public static Vector2 RandomPosition(Rect rect, float border)
	{
		return new Vector2(
			UnityEngine.Random.Range(rect.xMin + border, rect.xMax - border),
			UnityEngine.Random.Range(rect.yMin + border, rect.yMax - border));
	}

	/// <summary>
	/// Clamps the position into the rect grown by extension on every side.
	/// </summary>
	public static Vector2 Clamp(Rect rect, Vector2 position, float extension)
	{
		return new Vector2(
			Mathf.Clamp(position.x, rect.xMin - extension, rect.xMax + extension),
			Mathf.Clamp(position.y, rect.yMin - extension, rect.yMax + extension));
	}

	public static void Swap<T>(ref T a, ref T b)
	{
		T temp = a;
		a = b;
		b = temp;
	}

	/// <summary>
	/// Maps the source through a curve that passes through each key's time and value.
	/// </summary>
	public static IModule CreateCurveOutputFromAnimationCurve(IModule source, AnimationCurve curve)
	{
		return LNModifierCurve.CreateCurveOutputFromAnimationCurve(source, curve);
	}
}
