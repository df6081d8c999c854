/*
 * Base for components that perform one action when a trigger calls Execute.
 */
using UnityEngine;

public abstract class Reaction : BehaviourBase
{
    public abstract void Execute();
}
