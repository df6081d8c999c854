/*
 * Gives seeded generators one seed source, chosen by seedMode and worked out anew each time
 * EffectiveSeed is read.
 */
using UnityEngine;
using LibNoise;
using System;

namespace LibNoiseUnity
{
    public abstract class LNSeededModule : LNModule
    {
        public enum SeedMode
        {
            SeedRandom,
            SeedFrameCount,
            FixedSeed
        }
        
        [SerializeField]
        int fixedSeed;
        /// <summary>
        /// Left uninitialised, so a new component starts in SeedRandom, the enum's first value.
        /// </summary>
        [SerializeField]
        SeedMode seedMode;
        protected int EffectiveSeed { get
            {
                switch (seedMode)
                {
                    case SeedMode.SeedRandom:
                        // The integer overload of Range excludes its upper bound, so int.MaxValue
                        // itself is never returned.
                        return UnityEngine.Random.Range(int.MinValue, int.MaxValue);
                    case SeedMode.SeedFrameCount:
                        return Time.frameCount;
                    case SeedMode.FixedSeed:
                        return fixedSeed;
                    default:
                        throw new System.NotImplementedException(seedMode.ToString());
                }
                        
            } }

    }

}
