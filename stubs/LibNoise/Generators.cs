// Stand-in for the LibNoise library: the generator modules (Perlin, billow, ridged, spheres, Voronoi).
using System;

namespace LibNoise
{
    /// <summary>
    /// Settings shared by the octave-summing generators. Each octave uses its own seed, so the
    /// octaves do not line up.
    /// </summary>
    public abstract class OctaveNoise : IModule
    {
        public double Frequency { get; set; } = 1;
        public double Lacunarity { get; set; } = 2;
        public double Persistence { get; set; } = 0.5;
        public int OctaveCount { get; set; } = 6;
        public int Seed { get; set; }
        public NoiseQuality NoiseQuality { get; set; } = NoiseQuality.Standard;

        public abstract double GetValue(double x, double y, double z);

        /// <summary>
        /// Plain fractal sum of gradient noise; about [-1, 1] for the usual persistence of 0.5.
        /// </summary>
        internal static double FractalSum(double x, double y, double z, double frequency, double lacunarity,
            double persistence, int octaveCount, int seed, NoiseQuality quality)
        {
            double sum = 0;
            double amplitude = 1;
            for (int octave = 0; octave < octaveCount; octave++)
            {
                sum += amplitude * NoiseCore.GradientNoise(x * frequency, y * frequency, z * frequency, unchecked(seed + octave), quality);
                frequency *= lacunarity;
                amplitude *= persistence;
            }
            return sum;
        }

        protected double OctaveValue(double x, double y, double z, double frequency, int octave)
        {
            return NoiseCore.GradientNoise(x * frequency, y * frequency, z * frequency, unchecked(Seed + octave), NoiseQuality);
        }
    }

    public class Perlin : OctaveNoise
    {
        public override double GetValue(double x, double y, double z)
        {
            return FractalSum(x, y, z, Frequency, Lacunarity, Persistence, OctaveCount, Seed, NoiseQuality);
        }
    }

    public class FastNoise : Perlin
    {
    }

    /// <summary>
    /// Sum of folded octaves (2|n| - 0.5): puffy shapes with sharp creases, about [-1, 1.5].
    /// </summary>
    public class FastBillow : OctaveNoise
    {
        public override double GetValue(double x, double y, double z)
        {
            double sum = 0;
            double amplitude = 1;
            double frequency = Frequency;
            for (int octave = 0; octave < OctaveCount; octave++)
            {
                sum += amplitude * (2 * Math.Abs(OctaveValue(x, y, z, frequency, octave)) - 0.5);
                frequency *= Lacunarity;
                amplitude *= Persistence;
            }
            return sum;
        }
    }

    /// <summary>
    /// Ridges (1 - |n|)^2, each octave weighted by the one before it, so detail gathers on the
    /// ridges; the sum is normalised onto about [-1, 1].
    /// </summary>
    public class RidgedMultifractal : OctaveNoise
    {
        public override double GetValue(double x, double y, double z)
        {
            double sum = 0;
            double weight = 1;
            double amplitude = 1;
            double totalAmplitude = 0;
            double frequency = Frequency;
            for (int octave = 0; octave < OctaveCount; octave++)
            {
                double signal = 1 - Math.Abs(OctaveValue(x, y, z, frequency, octave));
                signal *= signal * weight;
                weight = Math.Clamp(signal * 2, 0, 1);
                sum += signal * amplitude;
                totalAmplitude += amplitude;
                frequency *= Lacunarity;
                amplitude /= Lacunarity;
            }
            return sum / totalAmplitude * 2 - 1;
        }
    }

    /// <summary>
    /// Concentric shells around the origin: 1 on each shell (radius a whole number over the
    /// frequency), -1 halfway between.
    /// </summary>
    public class Spheres : IModule
    {
        public double Frequency { get; set; } = 1;

        public double GetValue(double x, double y, double z)
        {
            double distance = Math.Sqrt(x * x + y * y + z * z) * Frequency;
            double inner = distance - Math.Floor(distance);
            return 1 - Math.Min(inner, 1 - inner) * 4;
        }
    }

    /// <summary>
    /// One random point per unit cell; a position takes the random value of the cell whose point
    /// is nearest (times Displacement), plus the distance to that point when DistanceEnabled.
    /// </summary>
    public class Voronoi : IModule
    {
        private const double CellFraction = 1.0 / (1 << 21);

        public double Frequency { get; set; } = 1;
        public double Displacement { get; set; } = 1;
        public bool DistanceEnabled { get; set; }
        public int Seed { get; set; }

        public double GetValue(double x, double y, double z)
        {
            x *= Frequency;
            y *= Frequency;
            z *= Frequency;
            long cellX = (long)Math.Floor(x), cellY = (long)Math.Floor(y), cellZ = (long)Math.Floor(z);

            double nearestSq = double.MaxValue;
            long nearestX = 0, nearestY = 0, nearestZ = 0;
            for (long i = cellX - 1; i <= cellX + 1; i++)
            {
                for (long j = cellY - 1; j <= cellY + 1; j++)
                {
                    for (long k = cellZ - 1; k <= cellZ + 1; k++)
                    {
                        ulong h = NoiseCore.Hash(i, j, k, Seed);
                        double dx = i + (h & 0x1FFFFF) * CellFraction - x;
                        double dy = j + ((h >> 21) & 0x1FFFFF) * CellFraction - y;
                        double dz = k + ((h >> 42) & 0x1FFFFF) * CellFraction - z;
                        double distanceSq = dx * dx + dy * dy + dz * dz;
                        if (distanceSq < nearestSq)
                        {
                            nearestSq = distanceSq;
                            nearestX = i;
                            nearestY = j;
                            nearestZ = k;
                        }
                    }
                }
            }

            double value = DistanceEnabled ? Math.Sqrt(nearestSq) * Math.Sqrt(3) - 1 : 0;
            return value + Displacement * NoiseCore.ValueNoise(nearestX, nearestY, nearestZ, unchecked(Seed + 1));
        }
    }

    /// <summary>
    /// Moves each input position by three independent fractal noises (Roughness octaves) of
    /// amplitude Power before sampling the source.
    /// </summary>
    public class Turbulence : IModule
    {
        private readonly IModule source;

        public Turbulence(IModule source)
        {
            this.source = source;
        }

        public int Seed { get; set; }
        public double Frequency { get; set; } = 1;
        public double Power { get; set; } = 1;
        public int Roughness { get; set; } = 3;

        public double GetValue(double x, double y, double z)
        {
            // The fractional shifts keep the three displacements from all vanishing on the same
            // lattice points.
            double dx = Displacement(x + 0.189, y + 0.993, z + 0.478, 0);
            double dy = Displacement(x + 0.404, y + 0.276, z + 0.923, 1);
            double dz = Displacement(x + 0.821, y + 0.171, z + 0.684, 2);
            return source.GetValue(x + dx, y + dy, z + dz);
        }

        private double Displacement(double x, double y, double z, int axis)
        {
            int seed = unchecked(Seed + axis * 7919);
            return Power * OctaveNoise.FractalSum(x, y, z, Frequency, 2, 0.5, Roughness, seed, NoiseQuality.Standard);
        }
    }

    public class FastTurbulence : Turbulence
    {
        public FastTurbulence(IModule source) : base(source)
        {
        }
    }
}
