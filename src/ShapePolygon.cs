/*
 * Builds a free-form shape from serialized points and hands each one to the base class with a
 * control point and a point type. Refresh scales each point, can convert it from world to local
 * space, and takes its control point either perpendicular to the point's direction or from a
 * per-point angle and length. The base refresh and point-count refresh run before the loop, and
 * the mesh rebuild runs after it.
 */
using UnityEngine;
using System;

public class ShapePolygon : AbstractShape
{
    /// <summary>
    /// Holds a direction in degrees and a length factor; Refresh multiplies the length by
    /// controlPointDistance and scale.
    /// </summary>
    [Serializable]
    public class ControlPoint
    {
        public float angle;
        public float length;

        public ControlPoint()
        {
        }

        public ControlPoint(float angle, float length)
        {
            this.angle = angle;
            this.length = length;
        }
    }

    [SerializeField]
    private Vector3[] point = new Vector3[2];
    [SerializeField]
    private ControlPoint[] pointAngles = null;
    [SerializeField]
    private PointType[] pointTypes = null;

    [SerializeField]
    private PointType pointType = PointType.Catchable;
    [SerializeField]
    private float controlPointDistance = 0f;
    [SerializeField]
    private bool pointsAreWorldPositions = false;

    #region General Methods
    public override void Refresh ()
    {
        base.Refresh ();

        RefreshPointCount(point.Length);
        for(int i = 0; i < point.Length; i++)
        {
            Vector3 naturalPoint = point[i] * scale;
            if(pointsAreWorldPositions)
            {
                // Scale is applied before the conversion, so a world position is scaled as well.
                naturalPoint = transform.InverseTransformPoint(naturalPoint);
            }
            // For a point at (2, 0) with controlPointDistance 0.5 and scale 1, this gives (0,
            // -0.5): a quarter turn clockwise, at a length that ignores the point's distance.
            Vector3 controlPoint = new Vector3(naturalPoint.y, -naturalPoint.x).normalized * controlPointDistance * scale;		//standard control point, perpendicular to the point direction
            if(i < pointAngles.Length)
            {
                ControlPoint newPointDirection = pointAngles[i];
                // ControlPoint is a class, so wrapping into [0, 360) writes back into the
                // serialized entry; -30 becomes 330, and 370 becomes 10.
                while(newPointDirection.angle < 0)
                {
                    newPointDirection.angle += 360;
                }
                while(newPointDirection.angle >= 360)
                {
                    newPointDirection.angle -= 360;
                }
                controlPoint = (Vector3) UnityHelper.CreateVector2AngleDeg(newPointDirection.angle) * newPointDirection.length * controlPointDistance * scale;
            }
            var thisPointType = pointTypes != null && i < pointTypes.Length ? pointTypes[i] : pointType;
            SetNaturalPoint(i, naturalPoint, controlPoint, thisPointType, 1f);
        }

        RefreshMesh();
    }
    #endregion

    #region Getter & Setter
    public Vector3[] Point
    {
        get
        {
            return point;
        }
        set
        {
            point = value;
        }
    }

    public ControlPoint[] PointAngles
    {
        get
        {
            return pointAngles;
        }
        set
        {
            pointAngles = value;
        }
    }
    #endregion
}
