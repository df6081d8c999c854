/*
 * Wraps LibNoise modifiers, selectors and transformers as Unity components that are chained
 * through inspector references. Calling CreateModule on the last component walks those references
 * depth first and builds a fresh LibNoise object for each input before wrapping it, so every call
 * returns a new graph. Most classes inherit the disabled pass-through from LNModuleWithSource, but
 * the two turbulence classes need a seed and repeat it themselves. Each referenced input is
 * dereferenced without a check, so every one must be assigned.
 */
using UnityEngine;

using LibNoise;
using LibNoise.Modifiers;

namespace LibNoiseUnity
{
    public class LNModifierAbs : LNModuleWithSource
    {
        protected override IModule CreateModuleNotDeactivated()
        {
            return new AbsoluteOutput(sourceModule.CreateModule());
        }
    }

    public class LNModifierCurve : LNModuleWithSource
    {
        /// <summary>
        /// The default keys map -1, -0.333, 0.333 and 1 to themselves, so the curve starts as an
        /// identity mapping over the usual noise range.
        /// </summary>
        [SerializeField]
        private AnimationCurve curve = new AnimationCurve(
                            new Keyframe(-1f, -1f),
                            new Keyframe(-0.333f, -0.333f),
                            new Keyframe(0.333f, 0.333f),
                            new Keyframe(1f, 1f)
        );

        protected override IModule CreateModuleNotDeactivated()
        {
            return CreateCurveOutputFromAnimationCurve(sourceModule.CreateModule(), curve);
        }

        /// <summary>
        /// Public and static, so other code can turn an AnimationCurve into a CurveOutput without a
        /// component.
        /// </summary>
        public static CurveOutput CreateCurveOutputFromAnimationCurve(IModule sourceModule, AnimationCurve curve)
        {
            var result = new CurveOutput(sourceModule);
            // Only each key's time and value are copied, as input and output; the AnimationCurve's
            // tangents are dropped, so between keys the CurveOutput uses its own interpolation
            // instead of following the curve drawn in the inspector.
            foreach(var key in curve.keys)
            {
                result.ControlPoints.Add(new CurveControlPoint()
                {
                    Input = key.time,
                    Output = key.value
                });
            }
            return result;
        }

    }

    public class LNModifierExponent : LNModuleWithSource
    {
        [SerializeField]
        double exponent = 2;

        protected override IModule CreateModuleNotDeactivated()
        {
            // With the default exponent of 2, ExponentialOutput raises the source output to the
            // second power.
            return new ExponentialOutput(sourceModule.CreateModule(), exponent);
        }
    }

    public class LNModifierInvertInput : LNModuleWithSource
    {
        protected override IModule CreateModuleNotDeactivated()
        {
            return new InvertInput(sourceModule.CreateModule());
        }
    }

    public class LNModifierInvertOutput : LNModuleWithSource
    {
        protected override IModule CreateModuleNotDeactivated()
        {
            return new InvertOutput(sourceModule.CreateModule());
        }
    }

    public class LNModifierScale : LNModuleWithSource
    {
        [SerializeField]
        double scale = 1;

        protected override IModule CreateModuleNotDeactivated()
        {
            return new ScaleOutput(sourceModule.CreateModule(), scale);
        }
    }

    public class LNModifierScaleBias : LNModuleWithSource
    {
        [SerializeField]
        double bias = 0;
        [SerializeField]
        double scale = 1;

        protected override IModule CreateModuleNotDeactivated()
        {
            // The defaults of scale 1 and bias 0 also start as a pass-through; both are set after
            // construction through the object initializer.
            return new ScaleBiasOutput(sourceModule.CreateModule())
            {
                Bias = bias,
                Scale = scale
            };
        }
    }

    public class LNModifierClamp : LNModuleWithSource
    {
        [SerializeField]
        private double lowerBound = -1;
        [SerializeField]
        private double upperBound = 1;

        protected override IModule CreateModuleNotDeactivated()
        {
            var result = new ClampOutput(sourceModule.CreateModule());
            // Bounds are passed lower first, then upper; with the defaults of -1 and 1 the output
            // is held to the usual noise range.
            result.SetBounds(lowerBound, upperBound);
            return result;
        }
    }

    public class LNModifierTerrace : LNModuleWithSource
    {
        [SerializeField]
        private double[] controlPoints;
        [SerializeField]
        private bool invertedTerraces;

        protected override IModule CreateModuleNotDeactivated()
        {
            var result = new Terrace(sourceModule.CreateModule());
            // Points are added in array order; an empty array adds none, and a null array throws
            // at Length.
            for(int i = 0; i < controlPoints.Length; ++i)
            {
                result.ControlPoints.Add(controlPoints[i]);
            }
            result.InvertTerraces = invertedTerraces;
            return result;
        }
    }

    public class LNSelectorBlend : LNModuleWithSource
    {
        [SerializeField]
        private LNModule sourceModule2;
        [SerializeField]
        private LNModule weightModule;

        protected override IModule CreateModuleNotDeactivated()
        {
            // Builds three independent subgraphs: the two sources to blend and a weight module
            // whose value at each point sets how much of each source is used.
            return new Blend(sourceModule.CreateModule(), sourceModule2.CreateModule(), weightModule.CreateModule());
        }
    }

    public class LNSelectorSelect : LNModuleWithSource
    {
        [SerializeField]
        private LNModule sourceModule2;
        [SerializeField]
        private LNModule controlModule;
        [SerializeField]
        private double edgeFalloff = 0;
        [SerializeField]
        private double lowerBound = -1;
        [SerializeField]
        private double upperBound = 1;
        
        protected override IModule CreateModuleNotDeactivated()
        {
            // Select takes the control module first, then the two sources; the control's value at
            // each point, compared against the bounds, picks which source is output, and
            // EdgeFalloff softens the switch near those bounds.
            var result = new Select(
                controlModule.CreateModule(), sourceModule.CreateModule(), sourceModule2.CreateModule());
            result.EdgeFalloff = edgeFalloff;
            result.SetBounds(lowerBound, upperBound);
            return result;
        }
    }

    public class LNTransformerDisplace : LNModuleWithSource
    {
        [SerializeField]
        private LNModule xDisplaceModule;
        [SerializeField]
        private LNModule yDisplaceModule;
        [SerializeField]
        private LNModule zDisplaceModule;

        protected override IModule CreateModuleNotDeactivated()
        {
            // Each axis gets its own displacement module, whose value at a point offsets that
            // coordinate before the source is sampled.
            return new DisplaceInput(
                sourceModule.CreateModule(),
                xDisplaceModule.CreateModule(),
                yDisplaceModule.CreateModule(),
                zDisplaceModule.CreateModule());
        }
    }

    /// <summary>
    /// Repeats the disabled pass-through of LNModuleWithSource, because C# allows one base class
    /// and this one needs the seed from LNSeededModule.
    /// </summary>
    public class LNTransformerFastTurbulence : LNSeededModule
    {
        [SerializeField]
        protected LNModule sourceModule;
        [SerializeField]
        private double frequency = 1;
        [SerializeField]
        private double power = 1;
        [SerializeField]
        private int roughness = 3;

        private void Start()
        {
        }

        public override IModule CreateModule()
        {
            if (!enabled)
            {
                return sourceModule.CreateModule();
            }
            return CreateModuleNotDeactivated();
        }

        /// <summary>
        /// A plain helper, not an override; the seed is drawn only when this runs, so a disabled
        /// component never reads EffectiveSeed.
        /// </summary>
        protected IModule CreateModuleNotDeactivated()
        {
            return new FastTurbulence(sourceModule.CreateModule())
            {
                Frequency = frequency,
                Power = power,
                Roughness = roughness,
                Seed = EffectiveSeed
            };
        }
    }

    public class LNTransformerRotatePoint : LNModuleWithSource
    {
        [SerializeField]
        private double xAngle;
        [SerializeField]
        private double yAngle;
        [SerializeField]
        private double zAngle;

        protected override IModule CreateModuleNotDeactivated()
        {
            return new RotateInput(sourceModule.CreateModule(), xAngle, yAngle, zAngle);
        }
    }

    public class LNTransformerScalePoint : LNModuleWithSource
    {
        [SerializeField]
        private double x = 1.0f;
        [SerializeField]
        private double y = 1.0f;
        [SerializeField]
        private double z = 1.0f;

        protected override IModule CreateModuleNotDeactivated()
        {
            // Each coordinate is multiplied by its factor before sampling, so the default factors
            // of 1 change nothing.
            return new ScaleInput(sourceModule.CreateModule(), x, y, z);
        }
    }

    public class LNTransformerTranslatePoint : LNModuleWithSource
    {
        [SerializeField]
        private double x = 1.0f;
        [SerializeField]
        private double y = 1.0f;
        [SerializeField]
        private double z = 1.0f;

        protected override IModule CreateModuleNotDeactivated()
        {
            // Unlike the scale defaults, offsets of 1 do move the sampled point, by one unit on
            // each axis, until they are edited.
            return new TranslateInput(sourceModule.CreateModule(), x, y, z);
        }
    }

    public class LNTransformerTurbulence : LNSeededModule
    {
        [SerializeField]
        protected LNModule sourceModule;
        [SerializeField]
        private double frequency = 1;
        [SerializeField]
        private double power = 1;
        [SerializeField]
        private int roughness = 3;

        private void Start()
        {
        }

        public override IModule CreateModule()
        {
            if (!enabled)
            {
                return sourceModule.CreateModule();
            }
            return CreateModuleNotDeactivated();
        }

        protected IModule CreateModuleNotDeactivated()
        {
            // Roughness is an int with a default of 3, and Seed is read from EffectiveSeed at
            // build time, so the random or frame-count modes vary the distortion between rebuilds.
            return new Turbulence(sourceModule.CreateModule())
            {
                Frequency = frequency,
                Power = power,
                Roughness = roughness,
                Seed = EffectiveSeed
            };
        }
    }
}
