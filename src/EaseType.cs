/// <summary>
/// The easing curves Ease.ChangeFloat knows: linear, and the In and Out ones the game uses.
/// </summary>
public enum EaseType
{
	Linear,
	EaseInQuad,
	EaseInCubic,
	EaseOutCubic,
	EaseOutBack
}
