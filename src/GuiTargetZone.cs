/*
 * Plays a pulsing circle by driving a ShapeCircle's scale and alpha from two curves over a time
 * value that moves toward a target. Show sets the target to 0 and activates the object. Update
 * then ping-pongs the time between 0 and 1. Hide targets the last scale key's time, and reaching
 * it deactivates the object.
 */
using System.Linq;
using UnityEngine;

public class GuiTargetZone : MonoBehaviour
{
    // references
    private ShapeCircle shapeCircle;

    // constants
    [SerializeField]
    private float animationSpeed = 1.5f;
    [SerializeField]
    private AnimationCurve scale;
    [SerializeField]
    private AnimationCurve alpha;

    // variables
    private float time;
    private float timeTarget;

    private float Scale { get { return this.shapeCircle.Scale; } }

    void Awake()
    {
        this.shapeCircle = GetComponent<ShapeCircle>();

        this.time = this.HiddenTime;

        this.gameObject.SetActive(false);
    }

    void Update()
    {
        this.time = Mathf.MoveTowards(this.time, this.timeTarget, Time.deltaTime * this.animationSpeed);

        // A target of 0 flips to 1 and 1 flips to 0. A target above 1 can only be the hidden time
        // set by Hide, so reaching it ends the animation.
        if (this.time == this.timeTarget)
        {
            if (this.timeTarget <= 1.0f)
            {
                this.timeTarget = 1.0f - this.timeTarget;
            }
            else
            {
                this.gameObject.SetActive(false);
                return;
            }
        }

        this.Refresh();
    }

    private void Refresh()
    {
        this.shapeCircle.Scale = this.scale.Evaluate(this.time);
        this.shapeCircle.Refresh();

        this.shapeCircle.RefreshColors(this.alpha.Evaluate(this.time));
    }

    public void Hide()
    {
        this.timeTarget = this.HiddenTime;
    }

    public void Show()
    {
        this.timeTarget = 0.0f;
        this.Refresh();

        this.gameObject.SetActive(true);
    }

    public bool Visible { get { return this.gameObject.activeInHierarchy; } }

    private float HiddenTime { get { return this.scale.keys.Last().time; } }
}
