// Stand-in for the LibNoise library: modules that reshape the output value of one source module.
using System;
using System.Collections.Generic;

namespace LibNoise.Modifiers
{
    /// <summary>
    /// Maps each value of the source.
    /// </summary>
    public abstract class OutputModifier : IModule
    {
        private readonly IModule source;

        protected OutputModifier(IModule source)
        {
            this.source = source;
        }

        public double GetValue(double x, double y, double z)
        {
            return Map(source.GetValue(x, y, z));
        }

        protected abstract double Map(double value);
    }

    public class AbsoluteOutput : OutputModifier
    {
        public AbsoluteOutput(IModule source) : base(source)
        {
        }

        protected override double Map(double value)
        {
            return Math.Abs(value);
        }
    }

    public class InvertOutput : OutputModifier
    {
        public InvertOutput(IModule source) : base(source)
        {
        }

        protected override double Map(double value)
        {
            return -value;
        }
    }

    public class ScaleOutput : OutputModifier
    {
        private readonly double scale;

        public ScaleOutput(IModule source, double scale) : base(source)
        {
            this.scale = scale;
        }

        protected override double Map(double value)
        {
            return value * scale;
        }
    }

    public class ScaleBiasOutput : OutputModifier
    {
        public ScaleBiasOutput(IModule source) : base(source)
        {
        }

        public double Scale { get; set; } = 1;
        public double Bias { get; set; }

        protected override double Map(double value)
        {
            return value * Scale + Bias;
        }
    }

    public class ClampOutput : OutputModifier
    {
        private double lower = -1;
        private double upper = 1;

        public ClampOutput(IModule source) : base(source)
        {
        }

        public void SetBounds(double lower, double upper)
        {
            this.lower = lower;
            this.upper = upper;
        }

        protected override double Map(double value)
        {
            return Math.Clamp(value, lower, upper);
        }
    }

    /// <summary>
    /// Maps the source from [-1, 1] onto [0, 1], raises it to the exponent and maps it back.
    /// </summary>
    public class ExponentialOutput : OutputModifier
    {
        private readonly double exponent;

        public ExponentialOutput(IModule source, double exponent) : base(source)
        {
            this.exponent = exponent;
        }

        protected override double Map(double value)
        {
            return Math.Pow(Math.Abs((value + 1) / 2), exponent) * 2 - 1;
        }
    }

    /// <summary>
    /// A cubic (Catmull-Rom) curve through the control points, which must be added in increasing
    /// Input order. Beyond the first or last point the curve stays at that point's Output.
    /// </summary>
    public class CurveOutput : OutputModifier
    {
        public CurveOutput(IModule source) : base(source)
        {
        }

        public List<CurveControlPoint> ControlPoints { get; } = new List<CurveControlPoint>();

        protected override double Map(double value)
        {
            int last = ControlPoints.Count - 1;
            int next = 0;
            while (next <= last && ControlPoints[next].Input <= value)
            {
                next++;
            }
            int i1 = Math.Clamp(next - 1, 0, last);
            int i2 = Math.Clamp(next, 0, last);
            if (i1 == i2)
            {
                return ControlPoints[i1].Output;
            }

            double p0 = ControlPoints[Math.Max(i1 - 1, 0)].Output;
            double p1 = ControlPoints[i1].Output;
            double p2 = ControlPoints[i2].Output;
            double p3 = ControlPoints[Math.Min(i2 + 1, last)].Output;
            double t = (value - ControlPoints[i1].Input) / (ControlPoints[i2].Input - ControlPoints[i1].Input);
            return 0.5 * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t * t + (3 * (p1 - p2) + p3 - p0) * t * t * t);
        }
    }

    /// <summary>
    /// Terraces: between two neighbouring control points the output rises slowly and then steeply
    /// (flat part at the lower point), or the other way round with InvertTerraces. Control points
    /// may be added in any order; outside their range the output is the nearest point.
    /// </summary>
    public class Terrace : OutputModifier
    {
        private double[] sortedPoints;

        public Terrace(IModule source) : base(source)
        {
        }

        public List<double> ControlPoints { get; } = new List<double>();
        public bool InvertTerraces { get; set; }

        protected override double Map(double value)
        {
            if (sortedPoints == null || sortedPoints.Length != ControlPoints.Count)
            {
                sortedPoints = ControlPoints.ToArray();
                Array.Sort(sortedPoints);
            }

            int last = sortedPoints.Length - 1;
            int next = 0;
            while (next <= last && sortedPoints[next] <= value)
            {
                next++;
            }
            int i1 = Math.Clamp(next - 1, 0, last);
            int i2 = Math.Clamp(next, 0, last);
            if (i1 == i2)
            {
                return sortedPoints[i1];
            }

            double low = sortedPoints[i1];
            double high = sortedPoints[i2];
            double t = (value - low) / (high - low);
            if (InvertTerraces)
            {
                t = 1 - t;
                (low, high) = (high, low);
            }
            return NoiseCore.Lerp(low, high, t * t);
        }
    }
}
