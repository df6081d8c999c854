/*
 * Places the entity each physics step at its follower slot on a spline traverser. Registering adds
 * a follower, stores the returned index and moves at once. Switching or clearing removes the
 * follower from the old traverser and sets the index back to -1, and OnDestroy clears it. Start
 * uses the serialized traverser only if none is registered yet.
 */
using UnityEngine;

public class MovementFollowSpline : BehaviourBase
{
	[SerializeField]
	private SplineTraverser splineTraverser;

	private SplineTraverser _registeredSplineTraverser;

	protected int index = -1;

	public SplineTraverser RegisteredSplineTraverser
	{
		get
		{
			return _registeredSplineTraverser;
		}
		set
		{
			if (_registeredSplineTraverser != value)
			{
				if (_registeredSplineTraverser != null)
				{
					_registeredSplineTraverser.RemoveFollower();
					index = -1;
				}
				_registeredSplineTraverser = value;
				if (_registeredSplineTraverser != null)
				{
					index = _registeredSplineTraverser.AddFollower();
					Move();
				}
			}
		}
	}

	private void OnDestroy()
	{
		RegisteredSplineTraverser = null;
	}

	private void Start()
	{
		if (RegisteredSplineTraverser == null)
		{
			RegisteredSplineTraverser = splineTraverser;
		}
	}

	private void FixedUpdate()
	{
		Move();
	}

	protected virtual void Move()
	{
		Vector2 position = _registeredSplineTraverser.GetPosition(index);
		if (ingameEntity == null)
		{
			// Without an ingame entity the transform is set directly, keeping its z.
			base.transform.position = new Vector3(position.x, position.y, base.transform.position.z);
		}
		else
		{
			ingameEntity.MoveTo(position);
		}
	}
}
