using UnityEngine;

///<summary>
/// The type of an object managed by the LanguageManager (also called <see cref="LocalizedValue"/>)
///</summary>
public enum LocalizedObjectType
{
	STRING,
	GAME_OBJECT,
	AUDIO,
	TEXTURE,
	INVALID
}
