// Stand-in for the LibNoise library: modules that move the input position before sampling a source.
using System;

namespace LibNoise.Modifiers
{
    /// <summary>
    /// Samples the source at the input position times a 3x3 matrix (row by row), then moved.
    /// </summary>
    public abstract class AffineInput : IModule
    {
        private readonly IModule source;
        private readonly double[] m;
        private readonly double moveX, moveY, moveZ;

        protected AffineInput(IModule source, double[] m, double moveX = 0, double moveY = 0, double moveZ = 0)
        {
            this.source = source;
            this.m = m;
            this.moveX = moveX;
            this.moveY = moveY;
            this.moveZ = moveZ;
        }

        protected static double[] Diagonal(double x, double y, double z)
        {
            return new[] { x, 0, 0, 0, y, 0, 0, 0, z };
        }

        public double GetValue(double x, double y, double z)
        {
            return source.GetValue(
                m[0] * x + m[1] * y + m[2] * z + moveX,
                m[3] * x + m[4] * y + m[5] * z + moveY,
                m[6] * x + m[7] * y + m[8] * z + moveZ);
        }
    }

    public class InvertInput : AffineInput
    {
        public InvertInput(IModule source) : base(source, Diagonal(-1, -1, -1))
        {
        }
    }

    public class ScaleInput : AffineInput
    {
        public ScaleInput(IModule source, double x, double y, double z) : base(source, Diagonal(x, y, z))
        {
        }
    }

    public class TranslateInput : AffineInput
    {
        public TranslateInput(IModule source, double x, double y, double z) : base(source, Diagonal(1, 1, 1), x, y, z)
        {
        }
    }

    /// <summary>
    /// Rotates the input position by the angles in degrees: about x first, then y, then z.
    /// </summary>
    public class RotateInput : AffineInput
    {
        public RotateInput(IModule source, double x, double y, double z) : base(source, Rotation(x, y, z))
        {
        }

        private static double[] Rotation(double x, double y, double z)
        {
            double toRad = Math.PI / 180;
            double cx = Math.Cos(x * toRad), sx = Math.Sin(x * toRad);
            double cy = Math.Cos(y * toRad), sy = Math.Sin(y * toRad);
            double cz = Math.Cos(z * toRad), sz = Math.Sin(z * toRad);
            // Rz * Ry * Rx, row by row.
            return new[]
            {
                cz * cy, cz * sy * sx - sz * cx, cz * sy * cx + sz * sx,
                sz * cy, sz * sy * sx + cz * cx, sz * sy * cx - cz * sx,
                -sy,     cy * sx,                cy * cx
            };
        }
    }

    /// <summary>
    /// Adds the three displacement modules' values to the input position.
    /// </summary>
    public class DisplaceInput : IModule
    {
        private readonly IModule source, displaceX, displaceY, displaceZ;

        public DisplaceInput(IModule source, IModule x, IModule y, IModule z)
        {
            this.source = source;
            displaceX = x;
            displaceY = y;
            displaceZ = z;
        }

        public double GetValue(double x, double y, double z)
        {
            return source.GetValue(
                x + displaceX.GetValue(x, y, z),
                y + displaceY.GetValue(x, y, z),
                z + displaceZ.GetValue(x, y, z));
        }
    }
}
