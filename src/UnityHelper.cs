using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Helpers on top of the engine: GUI text drawing and measuring, instantiation and component
/// lookups, transforms, angles, particle systems and PlayerPrefs.
/// </summary>
public static class UnityHelper
{
	// Anchors are fractions of a text's size in GUI space (y grows downward): the anchor point of
	// the text is placed on the given position, so (0, 0) puts the text's upper left corner there
	// and (1, 1) its lower right corner.
	public static Vector2 AnchorUpperLeft { get { return new Vector2(0f, 0f); } }
	public static Vector2 AnchorUpperCenter { get { return new Vector2(0.5f, 0f); } }
	public static Vector2 AnchorUpperRight { get { return new Vector2(1f, 0f); } }
	public static Vector2 AnchorCenterLeft { get { return new Vector2(0f, 0.5f); } }
	public static Vector2 AnchorCenter { get { return new Vector2(0.5f, 0.5f); } }
	public static Vector2 AnchorLowerLeft { get { return new Vector2(0f, 1f); } }
	public static Vector2 AnchorLowerCenter { get { return new Vector2(0.5f, 1f); } }
	public static Vector2 AnchorLowerRight { get { return new Vector2(1f, 1f); } }

	// GUI TEXT

	/// <summary>
	/// Makes the font current for GUI text. fontSize is a fraction of the screen height (the UI
	/// scaling), e.g. 0.05 on a 720 pixel high screen gives 36 pixels.
	/// </summary>
	public static void SetFont(Font font, float fontSize)
	{
		int pixelSize = Mathf.RoundToInt(fontSize * SingletonMonoBehaviour<ScreenManager>.Instance.UIScaling);
		GUISkin skin = GUI.skin;
		skin.font = font;
		skin.label.fontSize = pixelSize;
		skin.textField.fontSize = pixelSize;
		skin.textArea.fontSize = pixelSize;
	}

	/// <summary>
	/// Draws the text as one label with the current font, its anchor point on position, and returns
	/// the label's rect in GUI coordinates. No shadow is drawn, so each text is drawn once.
	/// </summary>
	public static Rect ShowText(string text, Vector2 position, Vector2 anchor, Color color, TextAlignment alignment = TextAlignment.Left, bool allUpperCase = false, bool shadow = false)
	{
		if (allUpperCase)
		{
			text = text.ToUpperInvariant();
		}
		Rect rect = GetTextRect(text, position, anchor);

		GUIStyle style = GUI.skin.label;
		TextAnchor previousAlignment = style.alignment;
		Color previousColor = GUI.color;
		style.alignment = ToTextAnchor(alignment);
		GUI.color = color;
		GUI.Label(rect, text);
		GUI.color = previousColor;
		style.alignment = previousAlignment;
		return rect;
	}

	/// <summary>
	/// The rect the text takes with the current font when its anchor point is on position.
	/// </summary>
	public static Rect GetTextRect(string text, Vector2 position, Vector2 anchor)
	{
		Vector2 size = GUI.skin.label.CalcSize(new GUIContent(text));
		return new Rect(position.x - size.x * anchor.x, position.y - size.y * anchor.y, size.x, size.y);
	}

	/// <summary>
	/// As GetTextRect with the current font, measured in the given font and size; the current font
	/// stays as it was. The shadow takes no room, as ShowText draws none.
	/// </summary>
	public static Rect GetTextRect(this Font font, float fontSize, string text, Vector2 position, Vector2 anchor, bool shadow = false)
	{
		Vector2 size = GetTextSize(font, fontSize, text);
		return new Rect(position.x - size.x * anchor.x, position.y - size.y * anchor.y, size.x, size.y);
	}

	/// <summary>
	/// The text's size in pixels in the given font and size; the current font stays as it was.
	/// </summary>
	public static Vector2 GetTextSize(Font font, float fontSize, string text)
	{
		GUISkin skin = GUI.skin;
		Font previousFont = skin.font;
		int previousLabelSize = skin.label.fontSize;
		int previousTextFieldSize = skin.textField.fontSize;
		int previousTextAreaSize = skin.textArea.fontSize;

		SetFont(font, fontSize);
		Vector2 size = skin.label.CalcSize(new GUIContent(text));

		skin.font = previousFont;
		skin.label.fontSize = previousLabelSize;
		skin.textField.fontSize = previousTextFieldSize;
		skin.textArea.fontSize = previousTextAreaSize;
		return size;
	}

	private static TextAnchor ToTextAnchor(TextAlignment alignment)
	{
		switch (alignment)
		{
			case TextAlignment.Center:
				return TextAnchor.UpperCenter;
			case TextAlignment.Right:
				return TextAnchor.UpperRight;
			default:
				return TextAnchor.UpperLeft;
		}
	}

	// INSTANTIATION AND LOOKUP

	public static T InstantiateGameObject<T>(this T original) where T : Object
	{
		return Object.Instantiate(original);
	}

	/// <summary>
	/// The clone keeps the original's rotation.
	/// </summary>
	public static T InstantiateGameObject<T>(this T original, Vector3 position) where T : Object
	{
		return Object.Instantiate(original, position, GetTransform(original).rotation);
	}

	public static T InstantiateGameObject<T>(this T original, Vector3 position, Quaternion rotation) where T : Object
	{
		return Object.Instantiate(original, position, rotation);
	}

	/// <summary>
	/// The transform of a GameObject or of a component's object.
	/// </summary>
	private static Transform GetTransform(Object original)
	{
		GameObject gameObject = original as GameObject;
		return gameObject != null ? gameObject.transform : ((Component)original).transform;
	}

	/// <summary>
	/// An instance on an active object, or null.
	/// </summary>
	public static T FindFirstActiveInstance<T>() where T : Component
	{
		return FindObjectsOfType<T>().FirstOrDefault(instance => instance.gameObject.activeInHierarchy);
	}

	public static T[] FindObjectsOfType<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>();
	}

	/// <summary>
	/// The first component on the same object that implements T, or null.
	/// </summary>
	public static T GetComponentByInterface<T>(this Component component) where T : class
	{
		return component.GetComponents<Component>().OfType<T>().FirstOrDefault();
	}

	public static IEnumerable<T> GetComponentsInChildrenByInterface<T>(this Component component) where T : class
	{
		return component.GetComponentsInChildren<Component>().OfType<T>();
	}

	/// <summary>
	/// The first T on the component's object or, failing that, on the nearest parent that has one.
	/// </summary>
	public static T GetComponentParentHierachy<T>(this Component component) where T : Component
	{
		return component.GetComponentParentHierachyByInterface<T>();
	}

	/// <summary>
	/// As GetComponentParentHierachy, for a component implementing the interface T.
	/// </summary>
	public static T GetComponentParentHierachyByInterface<T>(this Component component) where T : class
	{
		for (Transform current = component.transform; current != null; current = current.parent)
		{
			T found = current.GetComponentByInterface<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The item nearest to position among those the filter accepts, or null.
	/// </summary>
	public static T Nearest<T>(this T[] items, Vector3 position, Func<T, bool> filter) where T : Component
	{
		T nearest = null;
		float nearestDistanceSq = float.PositiveInfinity;
		foreach (T item in items)
		{
			if (!filter(item))
			{
				continue;
			}
			float distanceSq = (item.transform.position - position).sqrMagnitude;
			if (distanceSq < nearestDistanceSq)
			{
				nearest = item;
				nearestDistanceSq = distanceSq;
			}
		}
		return nearest;
	}

	/// <summary>
	/// Null when the text is no valid XML of a T.
	/// </summary>
	public static T DeserializeFromString<T>(string text) where T : class
	{
		try
		{
			using (var reader = new StringReader(text))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
			}
		}
		catch (InvalidOperationException exception)
		{
			Debug.LogWarning("Cannot read a " + typeof(T).Name + ": " + exception.Message);
			return null;
		}
	}

	// NAMES, TRANSFORMS AND LAYERS

	public static string GetNameWithoutClone(GameObject gameObject)
	{
		return gameObject.name.Replace("(Clone)", string.Empty);
	}

	public static void StripCloneFromName(GameObject gameObject)
	{
		gameObject.name = GetNameWithoutClone(gameObject);
	}

	public static void CopyPositionAndRotatationFrom(this Transform target, Transform source)
	{
		target.position = source.position;
		target.rotation = source.rotation;
	}

	public static void AssignLayerToHierarchy(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		Transform transform = gameObject.transform;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.AssignLayerToHierarchy(layer);
		}
	}

	/// <summary>
	/// The vector with each given coordinate replaced; null keeps the old one.
	/// </summary>
	public static Vector3 Change3(this Vector3 vector, float? x, float? y, float? z)
	{
		return new Vector3(x ?? vector.x, y ?? vector.y, z ?? vector.z);
	}

	public static void SetPosition(Transform transform, float? x = null, float? y = null, float? z = null)
	{
		transform.position = transform.position.Change3(x, y, z);
	}

	public static void SetLocalPosition(Transform transform, float? x = null, float? y = null, float? z = null)
	{
		transform.localPosition = transform.localPosition.Change3(x, y, z);
	}

	public static void SetLocalScale(Transform transform, float? x = null, float? y = null, float? z = null)
	{
		transform.localScale = transform.localScale.Change3(x, y, z);
	}

	/// <summary>
	/// The rect grown by offset on every side; a negative offset shrinks it.
	/// </summary>
	public static Rect CreateExtendedRect(this Rect rect, float offset)
	{
		return new Rect(rect.x - offset, rect.y - offset, rect.width + 2 * offset, rect.height + 2 * offset);
	}

	// VALUES AND ANGLES

	public static Color ChangeAlpha(this Color color, float alpha)
	{
		color.a = alpha;
		return color;
	}

	/// <summary>
	/// The unit vector at the angle, counter-clockwise from the x axis.
	/// </summary>
	public static Vector2 CreateVector2AngleDeg(float angleDeg)
	{
		return CreateVector2AngleRad(angleDeg * Mathf.Deg2Rad);
	}

	public static Vector2 CreateVector2AngleRad(float angleRad)
	{
		return new Vector2(Mathf.Cos(angleRad), Mathf.Sin(angleRad));
	}

	/// <summary>
	/// The vector's angle counter-clockwise from the x axis, in -180..180 degrees.
	/// </summary>
	public static float GetAngleDeg(this Vector2 vector)
	{
		return GetAngleRad(vector) * Mathf.Rad2Deg;
	}

	public static float GetAngleRad(Vector2 vector)
	{
		return Mathf.Atan2(vector.y, vector.x);
	}

	public static Vector3 Vector3LerpUnclamped(Vector3 from, Vector3 to, float t)
	{
		return from + (to - from) * t;
	}

	/// <summary>
	/// How much room the position has before the area's border when heading in direction: 0 on or
	/// beyond the border, rising to 1 at offsetFromBorder away or more.
	/// </summary>
	public static float GetBorderProximity(Rect area, float offsetFromBorder, Vector2 position, Vector2 direction)
	{
		if (!area.Contains(position))
		{
			return 0f;
		}
		direction = direction.normalized;
		float distance = Mathf.Min(
			DistanceToBorder(position.x, direction.x, area.xMin, area.xMax),
			DistanceToBorder(position.y, direction.y, area.yMin, area.yMax));
		if (offsetFromBorder <= 0)
		{
			return 1f;
		}
		return Mathf.Clamp01(distance / offsetFromBorder);
	}

	private static float DistanceToBorder(float position, float direction, float min, float max)
	{
		if (direction > 0)
		{
			return (max - position) / direction;
		}
		if (direction < 0)
		{
			return (min - position) / direction;
		}
		return float.PositiveInfinity;
	}

	/// <summary>
	/// The frame's duration unaffected by Time.timeScale.
	/// </summary>
	public static float RealDeltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}

	// PARTICLE SYSTEMS

	public static void PlayParticleSystem(ParticleSystem particleSystem)
	{
		particleSystem.Play();
	}

	public static void PlayParticleSystem(ParticleSystem particleSystem, Vector3 position)
	{
		particleSystem.transform.position = position;
		particleSystem.Play();
	}

	public static void StopParticleSystem(ParticleSystem particleSystem)
	{
		particleSystem.Stop();
	}

	/// <summary>
	/// Moves the system, so its next particles start at position.
	/// </summary>
	public static void Teleport(ParticleSystem particleSystem, Vector3 position)
	{
		particleSystem.transform.position = position;
	}

	// PLAYER PREFS

	public static bool PlayerPrefsGetBool(string key, bool defaultValue = false)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static void PlayerPrefsSetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
}
