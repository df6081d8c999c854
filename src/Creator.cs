/// <summary>
/// Empty abstract base for behaviours that create other objects.
/// </summary>
public abstract class Creator : BehaviourBase
{
}
