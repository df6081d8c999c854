/// <summary>
/// Abstract base for movements; replication calls PickNewDirection after each copy.
/// </summary>
public abstract class Movement : BehaviourBase
{
	public abstract void PickNewDirection();
}
