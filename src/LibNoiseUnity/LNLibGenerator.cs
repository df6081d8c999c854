/*
 * Unity components that sit at the leaves of a noise graph: each builds a new LibNoise generator
 * from its inspector fields whenever CreateModule is called, and none takes an input module.
 */
using UnityEngine;
using LibNoise;

namespace LibNoiseUnity
{
    public class LNGeneratorRidgedMulti : LNSeededModule
    {
        [SerializeField]
        private NoiseQuality noiseQuality = NoiseQuality.Standard;
        [SerializeField]
        private double frequency = 1;
        [SerializeField]
        private double lacunarity = 2;
        [SerializeField]
        private int octaveCount = 6;

        public override IModule CreateModule()
        {
            // Seed is read from EffectiveSeed at the moment this module is built, so in the random
            // or frame-count modes each rebuild can give a different ridged pattern.
            return new RidgedMultifractal()
            {
                Frequency = frequency,
                Lacunarity = lacunarity,
                NoiseQuality = noiseQuality,
                OctaveCount = octaveCount,
                Seed = this.EffectiveSeed
            };
        }
    }

    public class LNGeneratorSpheres : LNModule
    {
        [SerializeField]
        private double frequency = 1;

        public override IModule CreateModule()
        {
            // Spheres has no seed, so this class derives from LNModule rather than LNSeededModule.
            return new Spheres()
            {
                Frequency = frequency
            };
        }
    }

    public class LNGeneratorVoronoi : LNSeededModule
    {
        [SerializeField]
        bool distanceEnabled = false;
        [SerializeField]
        private double frequency = 1;
        [SerializeField]
        private double displacement = 1;

        public override IModule CreateModule()
        {
            return new Voronoi()
            {
                Displacement = displacement,
                DistanceEnabled = distanceEnabled,
                Frequency = frequency,
                Seed = this.EffectiveSeed
            };
        }
    }
}
