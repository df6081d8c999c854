/// <summary>
/// Callback signature that receives a LanguageManager and returns nothing, for language-change
/// notifications.
/// </summary>
public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguage);
