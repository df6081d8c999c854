/*
 * Base class for menus. Awake looks up the language, screen and visual settings singletons and
 * subscribes to language changes, and OnDestroy unsubscribes. A subclass that overrides either
 * method must call the base version, or those fields stay null or the handler stays registered.
 * The helpers build localized GuiButtons under the menu and draw localized text.
 */
using UnityEngine;

public abstract class Menu : MonoBehaviour
{
	protected LanguageManager languageManager;
	protected ScreenManager screenManager;
    protected VisualSettings visualSettings;

    protected virtual void Awake()
	{
		languageManager = LanguageManager.Instance;
		// Registered here and removed in OnDestroy, so the menu stops receiving language changes
		// once it is destroyed.
		languageManager.OnChangeLanguage += OnChangeLanguage;
		screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
        visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
    }

    protected virtual void OnDestroy()
	{
		languageManager.OnChangeLanguage -= OnChangeLanguage;
	}

	protected GuiButton AddButton(string labelLocalizationKey,
								  float positionRelativeWidthX,
								  Vector2 positionRelative,
								  Vector2 anchor,
								  float fontSize,
								  GuiButton.ButtonDelegate clickedEvent,
								  Transform parent = null)
	{
		// Buttons go under this menu's own transform unless another parent is passed.
		if (parent == null) {
			parent = transform;
		}
        // The object is named after the key, for example "Button: " followed by the localization
        // key.
        GameObject buttonObject = new GameObject("Button: " + labelLocalizationKey);
		buttonObject.transform.parent = parent;
        GuiButton button = buttonObject.AddComponent<GuiButton>();
		button.Initialize(labelLocalizationKey, positionRelativeWidthX, positionRelative, anchor, fontSize, clickedEvent);

		return button;
	}

	public Rect ShowTextLocalized(string localizationKey, Vector2 screenPosition, Vector2 relativeAnchor, Color color, TextAlignment alignment = TextAlignment.Left)
	{
        // Text is uppercased only when the current GUI skin font is the title font and
        // FontTitleAllUpperCase is set.
        bool makeAllUppercase = GUI.skin.font == visualSettings.FontTitle && visualSettings.FontTitleAllUpperCase;  
		return UnityHelper.ShowText(
            languageManager.Get(localizationKey),
			screenPosition,
			relativeAnchor,
			color,
			alignment,
            makeAllUppercase,
            false);
	}

	public string Get(string localizationKey, params object[] args)
	{
		return languageManager.Get(localizationKey, args);
	}

	/// <summary>
	/// Does nothing by default; subclasses override it to react to a language change.
	/// </summary>
	protected virtual void OnChangeLanguage(LanguageManager thislanguage)
	{
	}
}
