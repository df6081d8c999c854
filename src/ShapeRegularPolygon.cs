/*
 * Lays out a ring of points by walking an angle around the origin, repeating a sequence of point
 * entries a set number of times. Each entry gives a point's distance, control point direction and
 * length, width scale and type, and Refresh passes these to the base class before rebuilding the
 * mesh. The angle treatment mode sets how the angle advances: scaled so that the whole ring spans
 * one turn, fixed fractions of a turn, or an absolute angle per entry.
 */
using UnityEngine;
using System;

public class ShapeRegularPolygon : AbstractShape
{
    public enum AngleTreatmentType
    {
        AnglesWeightedPerSequence, AdditiveAngles, AbsoluteAngles
    }

    [Serializable]
    public class PointData
    {
        public float controlPointAngle = 0f;
        public float distance = 1f;
        public float anglePercentFactor = 1f;
        public float anglePercentDivider = 1f;
        /// <summary>
        /// A ratio such as 1/3 = 0.333, which is a fraction of a full turn in the additive and
        /// absolute modes and a relative weight in the weighted mode.
        /// </summary>
        public float AnglePercent
        {
            get
            {
                return anglePercentFactor / anglePercentDivider;
            }
        }

        public float controlPointDistance = 1f;
        public float widthScale = 1f;

        public PointType pointType = PointType.Catchable;
    }

    [SerializeField]
    private PointData[] sequence = null;
    [SerializeField]
    private int sequenceRepetition = 3;
    [SerializeField]
    private float startAnglePercent = 0f;
    [SerializeField]
    private AngleTreatmentType angleTreatmentType = AngleTreatmentType.AnglesWeightedPerSequence;
    [SerializeField]
    private float controlPointDistanceMultiplier = 0f;

    #region General Methods
    public PointData[] Sequence
    {
        get
        {
            return sequence;
        }
        set
        {
            sequence = value;
        }
    }

    public int SequenceRepetition
    {
        get
        {
            return sequenceRepetition;
        }
    }
    
    public override void Refresh ()
    {
        base.Refresh ();

        if(angleTreatmentType == AngleTreatmentType.AbsoluteAngles && sequenceRepetition > 1)
        {
            throw new Exception("Absolute Angles and more than one sequence? That doesn't make ANY sense.");
        }

        int pointCount = sequence.Length * sequenceRepetition;

        RefreshPointCount(pointCount);

        // Example: two entries with AnglePercent 1, repeated 3 times, sum to 6, so each step is
        // 2π/6 (60°) and the six points close the circle.
        float weightPerGroup = 2 * Mathf.PI;		// 360 degrees
        if(angleTreatmentType == AngleTreatmentType.AnglesWeightedPerSequence)
        {
            float sum = 0f;
            foreach(PointData pointData in sequence)
            {
                sum += pointData.AnglePercent;
            }
            sum *= sequenceRepetition;
            weightPerGroup /= sum;
        }

        float angle = startAnglePercent * 2 * Mathf.PI;
        int currentTotalIndex = 0;
        for(int r = 0; r < sequenceRepetition; r++)
        {
            for(int i = 0; i < sequence.Length; i++)
            {
                PointData d = sequence[i];

                if(angleTreatmentType == AngleTreatmentType.AbsoluteAngles)
                {
                    // This is negative, so a larger percentage lands further clockwise, the same
                    // direction as the additive steps below.
                    angle = -d.AnglePercent * weightPerGroup;
                }

                Vector3 naturalPoint = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * d.distance * scale;
                // With controlPointAngle 0 the control point lies along the tangent, a quarter
                // turn counter-clockwise of the radius, and with 90 it points straight out along
                // the radius.
                float controlAngle = angle + (90.0f - d.controlPointAngle) * Mathf.Deg2Rad;
                // At the multiplier's default of 0, every control point has zero length.
                Vector3 controlPoint = new Vector3(Mathf.Cos(controlAngle), Mathf.Sin(controlAngle)) * d.controlPointDistance * scale * controlPointDistanceMultiplier;

                SetNaturalPoint(currentTotalIndex, naturalPoint, controlPoint, d.pointType, d.widthScale);

                if(angleTreatmentType != AngleTreatmentType.AbsoluteAngles)
                {
                    angle -= d.AnglePercent * weightPerGroup;
                }
                currentTotalIndex++;
            }
        }

        RefreshMesh();
    }
    #endregion
}
