// Stand-in for the LibNoise library: modules that combine two sources (blend, select, multiply).
using System;

namespace LibNoise.Modifiers
{
    /// <summary>
    /// Lerps from the first source (control -1) to the second (control +1).
    /// </summary>
    public class Blend : IModule
    {
        private readonly IModule source1, source2, control;

        public Blend(IModule source1, IModule source2, IModule control)
        {
            this.source1 = source1;
            this.source2 = source2;
            this.control = control;
        }

        public double GetValue(double x, double y, double z)
        {
            double weight = (control.GetValue(x, y, z) + 1) / 2;
            return NoiseCore.Lerp(source1.GetValue(x, y, z), source2.GetValue(x, y, z), weight);
        }
    }

    /// <summary>
    /// The second source where the control lies within the bounds, the first elsewhere. With an
    /// EdgeFalloff the two are cross-faded over a band of that half-width around each bound
    /// (at most half the bounds' span).
    /// </summary>
    public class Select : IModule
    {
        private readonly IModule control, source1, source2;
        private double lower = -1;
        private double upper = 1;

        public Select(IModule control, IModule source1, IModule source2)
        {
            this.control = control;
            this.source1 = source1;
            this.source2 = source2;
        }

        public double EdgeFalloff { get; set; }

        public void SetBounds(double lower, double upper)
        {
            this.lower = lower;
            this.upper = upper;
        }

        public double GetValue(double x, double y, double z)
        {
            double value = control.GetValue(x, y, z);
            double falloff = Math.Min(EdgeFalloff, (upper - lower) / 2);
            if (falloff > 0)
            {
                if (value < lower - falloff || value > upper + falloff)
                {
                    return source1.GetValue(x, y, z);
                }
                if (value < lower + falloff)
                {
                    double t = NoiseCore.SCurve3((value - (lower - falloff)) / (2 * falloff));
                    return NoiseCore.Lerp(source1.GetValue(x, y, z), source2.GetValue(x, y, z), t);
                }
                if (value > upper - falloff)
                {
                    double t = NoiseCore.SCurve3((value - (upper - falloff)) / (2 * falloff));
                    return NoiseCore.Lerp(source2.GetValue(x, y, z), source1.GetValue(x, y, z), t);
                }
                return source2.GetValue(x, y, z);
            }
            return value < lower || value > upper ? source1.GetValue(x, y, z) : source2.GetValue(x, y, z);
        }
    }

    public class Multiply : IModule
    {
        private readonly IModule source1, source2;

        public Multiply(IModule source1, IModule source2)
        {
            this.source1 = source1;
            this.source2 = source2;
        }

        public double GetValue(double x, double y, double z)
        {
            return source1.GetValue(x, y, z) * source2.GetValue(x, y, z);
        }
    }
}
