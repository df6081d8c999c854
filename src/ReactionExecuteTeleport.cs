/*
 * Reaction that makes the assigned teleporter teleport at once.
 */
using UnityEngine;

public class ReactionExecuteTeleport : Reaction
{
    [SerializeField]
    private BehaviourTeleporter teleporter;

    public override void Execute()
    {
        teleporter.TeleportImmediately();
    }
}
