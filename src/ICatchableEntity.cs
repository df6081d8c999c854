/*
 * Classifies entity points as ignored, catchable or damaging. It also defines what a catchable
 * entity exposes: score, colour, group, radius, catchable points and last processed inside
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

public enum PointType { Ignore, Catchable, Damaging }

public interface ICatchableEntity
{
    int Caught();

    int Points { get; }
    bool CanCurrentlyBeCaught { get; }
    bool CountForProtection { get; }
    float BoundingRadius { get; }
    Color MainColor { get; }
    int GroupId { get; }
    Transform transform { get; }

    IEnumerable<IngameEntityPoint> CatchablePoints { get; }

    Vector2 CatchableInsidePointLastProcessedWorldPosition { get; }
}
