/*
 * Moves selected spike points of a regular polygon between a from distance and a to distance.
 * Callers set the pair with one of the Set...Distance methods and then drive
 * SetCurrentDistancePercent. All spikes share one distance, and LateUpdate rebuilds the mesh once
 * per frame when it has changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SupportRegularSpikedStar : BehaviourBase
{
    [SerializeField]
    int[] spikeIndizes = new int[] { 1, 2 };

    [SerializeField]
    ShapeRegularPolygon polygon;

    [SerializeField]
    float pointDistanceExtended = 1.5f;

    float fromPointDistance;
    float toPointDistance;
    float pointDistanceRetracted;
    ShapeRegularPolygon.PointData[] spikePointData;

    bool meshDirty;

    protected override void Awake()
    {
        base.Awake();
        spikePointData = new ShapeRegularPolygon.PointData[spikeIndizes.Length];
        for (int i = 0; i < spikeIndizes.Length; i++)
        {
            // These are the polygon's own point entries, so writing their distance changes the
            // shape; at least one index is needed, since entry 0 stands for all of them.
            spikePointData[i] = polygon.Sequence[spikeIndizes[i]];
        }
        // The spikes' starting distance counts as retracted and also as the first target.
        pointDistanceRetracted = spikePointData[0].distance;
        toPointDistance = pointDistanceRetracted;
    }

    public void SetCurrentDistancePercent(float percent)
    {
        // With from 1 and to 1.5, a percent of 0.5 sets every spike to 1.25; an unchanged value
        // skips the mesh rebuild.
        float pointDistance = Mathf.Lerp(fromPointDistance, toPointDistance, percent);
        if (spikePointData[0].distance != pointDistance)
        {
            foreach (var pointData in spikePointData)
            {
                pointData.distance = pointDistance;
            }
            meshDirty = true;
        }
    }

    private void LateUpdate()
    {
        if (meshDirty)
        {
            polygon.Refresh();
            meshDirty = false;
        }
    }

    public void SetFromToPointDistance(float from, float to)
    {
        fromPointDistance = from;
        toPointDistance = to;
    }

    public void SetTargetPointDistance(float targetDistance)
    {
        fromPointDistance = PointDistanceCurrent;
        toPointDistance = targetDistance;
    }

    public void SetAndKeepCurrentTargetPointDistance()
    {
        // Making from equal to to pins the spikes at the target for any percent.
        fromPointDistance = toPointDistance;
    }

    public float PointDistanceExtended
    {
        get { return pointDistanceExtended; }
    }

    public float PointDistanceRetracted
    {
        get { return pointDistanceRetracted; }
    }

    public float PointDistanceCurrent
    {
        get { return spikePointData[0].distance; }
    }

    public IEnumerable<Vector3> SpikePointWorldPositions
    {
        get
        {
            var seqLength = polygon.Sequence.Length;
            for (int n = 0; n < polygon.SequenceRepetition; n++)
            {
                foreach (var index in spikeIndizes)
                {
                    // Indices repeat for each copy of the sequence: a length of 4, three
                    // repetitions and indices 1 and 2 give points 1, 2, 5, 6, 9 and 10.
                    var indexOffset = n * seqLength;
                    yield return polygon.GetPointWorldPosition((indexOffset + index));
                }
            }
        }
    }
}
