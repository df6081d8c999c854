/*
 * Holds game-wide visual values on a component that derives from SingletonMonoBehaviour of its own
 * type, and offers two bulk operations over every shape in the scene. Every field is serialized,
 * so its value comes from the Inspector, and each one is exposed only through a read-only getter.
 * RefreshAll rebuilds each AbstractShape through its Refresh. AddGlowToAll gives each shape
 * flagged for glow a child outline copy, unless it already has one.
 */
using UnityEngine;

public class VisualSettings : SingletonMonoBehaviour<VisualSettings>
{
    /// <summary>
    /// Details about the blinking pattern for explosion warning indicators.
    /// </summary>
    [SerializeField]
    private BetweenFloat explosionWarningFlashingSwitchDelay;
    /// <summary>
    /// Ease type for the blinking pattern for explosion warning indicators.
    /// </summary>
    [SerializeField]
    private EaseType explosionWarningFlashingSwitchEase;

    /// <summary>
    /// Prefab of a protection circle.
    /// </summary>
    [SerializeField]
    private ProtectionCircle protectionCirclePrefab = null;

    /// <summary>
    /// The fonts and the upper-case flag are only stored here, and any use of them is up to whoever
    /// reads the getters.
    /// </summary>
    [SerializeField]
    private Font fontTitle = null;
    [SerializeField]
    private Font fontDefault = null;
    [SerializeField]
    private bool fontTitleAllUpperCase = false;
    
    /// <summary>
    /// These initializers are only defaults for a newly added component, because values saved with
    /// a scene or prefab replace them on load.
    /// </summary>
    [SerializeField]
    private float outlineWidth = 0.05f;
    [SerializeField]
    private float antiAliasWidth = 0.05f;

    [SerializeField]
    private Color ghostlikeColor = Color.grey;
    [SerializeField]
    private Color ghostlikeColorGlow = Color.grey;
    [SerializeField]
    private Color ghostlikeColorParticles = Color.grey;

    [SerializeField]
    private Color explosionWarningColor = Color.red;
    [SerializeField]
    private Color explosionWarningColorGlow = Color.red;

    [SerializeField]
    private Color dangerColor = Color.red;

    [SerializeField]
    private float protectionCircleExtraRadius = 1.0f;

    /// <summary>
    /// The five button colors are separate states handed out unchanged, and nothing in this class
    /// blends between them.
    /// </summary>
    [SerializeField]
    private Color buttonColorNormal = Color.white;
    [SerializeField]
    private Color buttonColorHovered = new Color(0.2f, 0.2f, 1f);
    [SerializeField]
    private Color buttonColorDeactivated = new Color(0.4f, 0.4f, 0.4f);
    [SerializeField]
    private Color buttonColorMarked = Color.yellow;
    [SerializeField]
    private Color buttonColorHighlighted = Color.magenta;
    [SerializeField]
    private float buttonHighlightedMoveSpeed = 3;
    [SerializeField]
    private float buttonHighlightedMoveDistanceByHeight = 0.01f;

    [SerializeField]
    private float particlesBackZ = 5f;

    #region General Methods
    #region Getter & Setter
    public float OutlineWidth
    {
        get
        {
            return outlineWidth;
        }
    }

    public float AntiAliasWidth
    {
        get
        {
            return antiAliasWidth;
        }
    }

    public Color GhostlikeColor
    {
        get
        {
            return ghostlikeColor;
        }
    }

    public Color GhostlikeColorGlow
    {
        get
        {
            return ghostlikeColorGlow;
        }
    }

    public Color GhostlikeColorParticles
    {
        get
        {
            return ghostlikeColorParticles;
        }
    }

    public Color ExplosionWarningColor
    {
        get
        {
            return explosionWarningColor;
        }
    }

    public Color ExplosionWarningColorGlow
    {
        get
        {
            return explosionWarningColorGlow;
        }
    }

    public BetweenFloat ExplosionWarningFlashingSwitchDelay
    {
        get
        {
            return explosionWarningFlashingSwitchDelay;
        }
    }

    public EaseType ExplosionWarningFlashingSwitchEase
    {
        get
        {
            return explosionWarningFlashingSwitchEase;
        }
    }

    public Color DangerColor
    {
        get
        {
            return dangerColor;
        }
    }

    public ProtectionCircle ProtectionCirclePrefab
    {
        get
        {
            return protectionCirclePrefab;
        }
    }

    public float ProtectionCircleExtraRadius
    {
        get
        {
            return protectionCircleExtraRadius;
        }
    }

    public Font FontTitle
    {
        get
        {
            return fontTitle;
        }
    }

    public Font FontDefault
    {
        get
        {
            return fontDefault;
        }
    }

    public bool FontTitleAllUpperCase
    {
        get
        {
            return fontTitleAllUpperCase;
        }
    }

    public Color ButtonColorNormal
    {
        get
        {
            return buttonColorNormal;
        }
    }

    public Color ButtonColorHovered
    {
        get
        {
            return buttonColorHovered;
        }
    }

    public Color ButtonColorDeactivated
    {
        get
        {
            return buttonColorDeactivated;
        }
    }

    public Color ButtonColorMarked
    {
        get
        {
            return buttonColorMarked;
        }
    }

    public Color ButtonColorHighlighted
    {
        get
        {
            return buttonColorHighlighted;
        }
    }

    public float ButtonHighlightedMoveSpeed
    {
        get
        {
            return buttonHighlightedMoveSpeed;
        }
    }

    public float ButtonHighlightedMoveDistanceByHeight
    {
        get
        {
            return buttonHighlightedMoveDistanceByHeight;
        }
    }

    public float ParticlesBackZ
    {
        get
        {
            return particlesBackZ;
        }
    }
    #endregion

    /// <summary>
    /// Calls Refresh once on each shape that UnityHelper finds, in the order the lookup returns
    /// them; ShapePolygon and ShapeRegularPolygon rebuild their points and mesh in that call.
    /// </summary>
    public void RefreshAll()
    {
        foreach(var shape in UnityHelper.FindObjectsOfType<AbstractShape>())
        {
            shape.Refresh();
        }
    }

    /// <summary>
    /// Can be run more than once, because a shape whose hierarchy already holds a
    /// GlowCopyParentShape is skipped. That check also covers the shape's own object and, by
    /// default, looks only at active objects.
    /// </summary>
    public void AddGlowToAll()
    {
        foreach(var shape in UnityHelper.FindObjectsOfType<AbstractShape>())
        {
            if(shape.Glow)
            {
                if(shape.GetComponentInChildren<GlowCopyParentShape>() != null)
                {
                    continue;
                }
                // The glow goes on a new child placed at the parent's local origin, so it follows
                // the shape's transform.
                GameObject glowGO = new GameObject("Glow");
                glowGO.transform.parent = shape.transform;
                glowGO.transform.localPosition = Vector3.zero;
                glowGO.AddComponent<GlowCopyParentShape>();
                // After AddComponent, the new object is expected to already carry a RageSpline,
                // and the code reads it back without adding one.
                RageSpline glowSpline = glowGO.GetComponent<RageSpline>();
                // Copying outline color 1 from the parent's RageSpline and then clearing the fill
                // leaves the glow as an outline in the parent's color.
                glowSpline.SetOutlineColor1(shape.GetComponent<RageSpline>().GetOutlineColor1());
                glowSpline.SetFill(RageSpline.Fill.None);
            }
        }
    }
    #endregion
}
