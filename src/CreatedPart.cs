/*
 * Base for parts created by a Creator: the default Initialize finds the enclosing Enemy and,
 * unless a frozen-entity override is set, the nearest moving entity above it.
 */
using UnityEngine;

public abstract class CreatedPart : BehaviourBase
{
	public virtual void Initialize(Creator creator, int partIndex)
	{
		GetEnemyAndParentIngameEntityForCreatedPart();
	}

	protected void GetEnemyAndParentIngameEntityForCreatedPart()
	{
		enemy = UnityHelper.GetComponentParentHierachy<Enemy>(this);
		if (base.IngameEntityFrozenOverride == null)
		{
			parentIngameEntity = UnityHelper.GetComponentParentHierachyByInterface<IMovingEntity>(this);
		}
	}
}
