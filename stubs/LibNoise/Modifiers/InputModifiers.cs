// Stand-in for the LibNoise library: modules that move the input position before sampling a source.
using System;

namespace LibNoise.Modifiers
{
    public class InvertInput : IModule
    {
        private readonly IModule source;

        public InvertInput(IModule source)
        {
            this.source = source;
        }

        public double GetValue(double x, double y, double z)
        {
            return source.GetValue(-x, -y, -z);
        }
    }

    public class ScaleInput : IModule
    {
        private readonly IModule source;
        private readonly double scaleX, scaleY, scaleZ;

        public ScaleInput(IModule source, double x, double y, double z)
        {
            this.source = source;
            scaleX = x;
            scaleY = y;
            scaleZ = z;
        }

        public double GetValue(double x, double y, double z)
        {
            return source.GetValue(x * scaleX, y * scaleY, z * scaleZ);
        }
    }

    public class TranslateInput : IModule
    {
        private readonly IModule source;
        private readonly double moveX, moveY, moveZ;

        public TranslateInput(IModule source, double x, double y, double z)
        {
            this.source = source;
            moveX = x;
            moveY = y;
            moveZ = z;
        }

        public double GetValue(double x, double y, double z)
        {
            return source.GetValue(x + moveX, y + moveY, z + moveZ);
        }
    }

    /// <summary>
    /// Rotates the input position by the angles in degrees: about x first, then y, then z.
    /// </summary>
    public class RotateInput : IModule
    {
        private readonly IModule source;
        private readonly double[] m = new double[9];

        public RotateInput(IModule source, double x, double y, double z)
        {
            this.source = source;
            double toRad = Math.PI / 180;
            double cx = Math.Cos(x * toRad), sx = Math.Sin(x * toRad);
            double cy = Math.Cos(y * toRad), sy = Math.Sin(y * toRad);
            double cz = Math.Cos(z * toRad), sz = Math.Sin(z * toRad);
            // Rz * Ry * Rx, row by row.
            m[0] = cz * cy; m[1] = cz * sy * sx - sz * cx; m[2] = cz * sy * cx + sz * sx;
            m[3] = sz * cy; m[4] = sz * sy * sx + cz * cx; m[5] = sz * sy * cx - cz * sx;
            m[6] = -sy;     m[7] = cy * sx;                m[8] = cy * cx;
        }

        public double GetValue(double x, double y, double z)
        {
            return source.GetValue(
                m[0] * x + m[1] * y + m[2] * z,
                m[3] * x + m[4] * y + m[5] * z,
                m[6] * x + m[7] * y + m[8] * z);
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
