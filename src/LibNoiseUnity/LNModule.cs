/*
 * Base for every component that can produce a LibNoise module graph.
 */
using UnityEngine;
using LibNoise;

namespace LibNoiseUnity
{
    public abstract class LNModule : MonoBehaviour
    {
        public abstract IModule CreateModule();
    }
}
