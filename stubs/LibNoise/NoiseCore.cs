// Stand-in for the LibNoise library: the shared lattice noise (gradient, value, cell points) behind every generator.
using System;

namespace LibNoise
{
    /// <summary>
    /// Lattice noise on a 64-bit hash of the integer cell and the seed, so it is defined and smooth
    /// far from the origin and for any seed, negative ones included.
    /// </summary>
    internal static class NoiseCore
    {
        private const ulong KeyX = 0x9E3779B97F4A7C15UL;
        private const ulong KeyY = 0xC2B2AE3D27D4EB4FUL;
        private const ulong KeyZ = 0x165667B19E3779F9UL;

        /// <summary>
        /// The twelve edge directions of a cube.
        /// </summary>
        private static readonly double[] Gradients =
        {
            1, 1, 0,  -1, 1, 0,  1, -1, 0,  -1, -1, 0,
            1, 0, 1,  -1, 0, 1,  1, 0, -1,  -1, 0, -1,
            0, 1, 1,  0, -1, 1,  0, 1, -1,  0, -1, -1
        };

        /// <summary>
        /// Gradient noise in about [-1, 1]; zero on every lattice point.
        /// </summary>
        public static double GradientNoise(double x, double y, double z, int seed, NoiseQuality quality)
        {
            double floorX = Math.Floor(x), floorY = Math.Floor(y), floorZ = Math.Floor(z);
            long x0 = (long)floorX, y0 = (long)floorY, z0 = (long)floorZ;
            double dx = x - floorX, dy = y - floorY, dz = z - floorZ;
            double sx = Fade(dx, quality), sy = Fade(dy, quality), sz = Fade(dz, quality);

            // The hash chain of Hash(), shared between the corners along each axis.
            ulong hx0 = Step((uint)seed, x0, KeyX), hx1 = Step((uint)seed, x0 + 1, KeyX);
            ulong h00 = Step(hx0, y0, KeyY), h10 = Step(hx1, y0, KeyY);
            ulong h01 = Step(hx0, y0 + 1, KeyY), h11 = Step(hx1, y0 + 1, KeyY);

            double a = Lerp(Corner(h00, z0, dx, dy, dz), Corner(h10, z0, dx - 1, dy, dz), sx);
            double b = Lerp(Corner(h01, z0, dx, dy - 1, dz), Corner(h11, z0, dx - 1, dy - 1, dz), sx);
            double c = Lerp(Corner(h00, z0 + 1, dx, dy, dz - 1), Corner(h10, z0 + 1, dx - 1, dy, dz - 1), sx);
            double d = Lerp(Corner(h01, z0 + 1, dx, dy - 1, dz - 1), Corner(h11, z0 + 1, dx - 1, dy - 1, dz - 1), sx);
            return Lerp(Lerp(a, b, sy), Lerp(c, d, sy), sz);
        }

        /// <summary>
        /// One random value in [-1, 1) per lattice cell.
        /// </summary>
        public static double ValueNoise(long x, long y, long z, int seed)
        {
            return (Hash(x, y, z, seed) >> 11) * (2.0 / (1UL << 53)) - 1.0;
        }

        /// <summary>
        /// 64 well-mixed bits per lattice cell and seed.
        /// </summary>
        public static ulong Hash(long x, long y, long z, int seed)
        {
            return Step(Step(Step((uint)seed, x, KeyX), y, KeyY), z, KeyZ);
        }

        public static double SCurve3(double t)
        {
            return t * t * (3 - 2 * t);
        }

        public static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }

        private static double Corner(ulong hashXY, long z, double dx, double dy, double dz)
        {
            int g = (int)(((Step(hashXY, z, KeyZ) >> 32) * 12) >> 32) * 3;
            return Gradients[g] * dx + Gradients[g + 1] * dy + Gradients[g + 2] * dz;
        }

        private static double Fade(double t, NoiseQuality quality)
        {
            switch (quality)
            {
                case NoiseQuality.Low:
                    return t;
                case NoiseQuality.High:
                    return t * t * t * (t * (t * 6 - 15) + 10);
                default:
                    return SCurve3(t);
            }
        }

        private static ulong Step(ulong h, long v, ulong key)
        {
            return Mix(h + (ulong)v * key);
        }

        private static ulong Mix(ulong h)
        {
            h ^= h >> 31;
            h *= 0xBF58476D1CE4E5B9UL;
            h ^= h >> 29;
            h *= 0x94D049BB133111EBUL;
            h ^= h >> 32;
            return h;
        }
    }
}
