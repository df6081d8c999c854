/*
 * Gives an object built from child shapes its movement, rotation and collision presence. Movement
 * is clamped to a useable area. That area is the assigned rectangle narrowed by a border offset,
 * the area border unless ignored, and the largest bounding radius of the non-ignored shapes unless
 * ignored. Move raises EventCollidedWithSolid whenever clamping changed its target. While solid
 * and not ghostlike, the entity is registered with the collision manager together with one point
 * per catchable shape point, and each shape's ignore-status event adds or removes that shape's
 * points. Contact with player nets is tracked as a point count per net, raising start and end
 * events as a count reaches one or zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShapedIngameEntity : MonoBehaviour, IAreaEntity, ICollidableIngameEntity, IMovingEntity
{
    public event Action EventCollidedWithSolid;
    public event Action<PlayerShip> EventCollidedWithPlayer;
    public event PlayerNetDelegate EventTouchedByNetStarted;
    public event PlayerNetDelegate EventTouchedByNetEnded;

    // ------- Collision --------
    [SerializeField]
    private bool solid = true;

    [SerializeField]
    private bool ignoreBorder;
    [SerializeField]
    private bool ignoreBoundingRadius;

    [SerializeField]
    private bool noScreenCollisionChecks;

    [SerializeField]
    private float borderOffset;

    [SerializeField]
    private float overridingBoundingRadius;

    [SerializeField]
    private float overridingEffectRadius;

    [SerializeField]
    private float damageToPlayerPerSecond = 1f;

    [SerializeField]
    private Transform pointInside;


    
    private CollisionManager collisionManager;
    private VisualSettings visualSettings;



    private AbstractShape[] allShapes;
    private List<IngameEntityPoint> catchablePoints;
    private bool _ghostlike;

	private bool wasAlreadyStarted;

    // ---------------------------------
    // Initialization
    private void Awake ()
    {
        collisionManager = SingletonMonoBehaviour<CollisionManager>.Instance;
        visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;

        // The shape order is fixed here, and every shape index stored in a point or passed to
        // GetPointWorldPosition refers to this array.
        allShapes = GetComponentsInChildren<AbstractShape>().ToArray();
        catchablePoints = new List<IngameEntityPoint>();
        pointsInNet = new Dictionary<PlayerNet, int>();
    }
    
    public void Initialize (Rect fullArea, float areaBorder)
    {
        // The border is stored before the area, so the area setter's recalculation already uses
        // the new border.
        AreaBorder = areaBorder;
        FullAssignedArea = fullArea;
        // The setter skips an unchanged area, but the border may have changed.
        UpdateUseableArea ();
    }

    public float AreaBorder
    {
        get;
        private set;
    }

    private void Start ()
    {
        RegisterEntity ();
		// The first registration waits for Start. After that, each re-enable registers again in
		// OnEnable.
		wasAlreadyStarted = true;
    }

    private void OnEnable ()
    {
        if (wasAlreadyStarted) {
            RegisterEntity ();
        }
        collisionManager.EventAfterPositionsUpdate += OnAfterCollisionManagerPositionsUpdate;
    }

    private void OnDisable ()
    {
		// Clearing ghostlike restores the shapes' normal colors and may register the entity
		// briefly. The following call then unregisters it, so the object ends up unregistered and
		// not ghostlike.
		Ghostlike = false;
        UnregisterEntity ();
        collisionManager.EventAfterPositionsUpdate -= OnAfterCollisionManagerPositionsUpdate;
    }

    // -------------------------------
    // Boundaries
    
    public bool MoveTowards (Vector2 target, float maxDelta)
    {
        var delta = target - (Vector2)transform.position;
        // The step is clamped only when it is longer than maxDelta, and it then keeps its
        // direction.
        if (delta.sqrMagnitude > maxDelta * maxDelta) {
            delta = Vector2.ClampMagnitude (delta, maxDelta);
        }
        return Move (delta);
    }
    
    public bool MoveTo (Vector2 target)
    {
        return Move (target - (Vector2)transform.position);
    }
    
    public bool Move (Vector2 delta)
    {
        // The clamped move is always applied, even when it is shorter than asked. For example,
        // with xMax 10, a move of +3 from x 9 ends at 10, returns false and raises
        // EventCollidedWithSolid.
        var targetPositionBeforeClamping = transform.position + (Vector3)delta;
        var clampedTargetPosition = ClampInUseableArea (targetPositionBeforeClamping);
        transform.position = clampedTargetPosition;

        var allowed = targetPositionBeforeClamping == clampedTargetPosition;
        if (!allowed && EventCollidedWithSolid != null) {
            EventCollidedWithSolid ();
        }
        return allowed;
    }
    
    public Vector3 ClampInUseableArea (Vector3 position)
    {
        if (noScreenCollisionChecks) {
            return position;
        }
        // The z value comes from the current transform, not from the given position.
        return new Vector3 (Mathf.Clamp (position.x, UseableArea.xMin, UseableArea.xMax),
            Mathf.Clamp (position.y, UseableArea.yMin, UseableArea.yMax),
            transform.position.z);
    }
    
    public bool TestMove (Vector2 delta)
    {
        if (noScreenCollisionChecks) {
            return true;
        }
        // Nothing moves here. Rect.Contains excludes the xMax and yMax edges, so a target lying
        // exactly on them tests false.
        return UseableArea.Contains ((Vector2)transform.position + delta);
    }
    
    public void TeleportTo (Vector2 target)
    {
        // Teleporting skips clamping and raises no collision event.
        transform.position = new Vector3 (target.x, target.y, transform.position.z);
    }
    
    // -------------------------------
    // Rotation
    
    public void RotateDegCCW (float angleDeg)
    {
        transform.Rotate (0, 0, angleDeg);
    }
    
    public void RotateTowardsDeg (float targetAngleDeg, float maxDegDelta)
    {
        var targetRotation = Quaternion.Euler (0, 0, targetAngleDeg);
        transform.rotation = Quaternion.RotateTowards (transform.rotation, targetRotation, maxDegDelta);
    }
    
    public bool HasReachedAngleDeg (float targetAngleDeg)
    {
        return MathUtil.IsSameAngle (targetAngleDeg, RotationDeg);
    }
    
    public float RotationDeg {
        get {
            // Unity reports this Euler z angle in the range 0 to 360.
            return transform.rotation.eulerAngles.z;
        }
        set {
            transform.rotation = Quaternion.Euler (0, 0, value);
        }
    }
    
    public Vector2 GetPointWorldPosition (int shapeIndex, int pointIndex)
    {
        return allShapes [shapeIndex] .GetPointWorldPosition (pointIndex);
    }
    
    public PointType GetPointType (int shapeIndex, int pointIndex)
    {
        return allShapes [shapeIndex] .GetPointType (pointIndex);
    }
    
    private void OnAfterCollisionManagerPositionsUpdate ()
    {
        // Records where the inside point was once the collision manager has updated positions,
        // falling back to the entity's own position when no inside point is set.
        CatchableInsidePointLastProcessedWorldPosition = pointInside != null
            ? (Vector2)pointInside.transform.position
            : (Vector2)transform.position;
    }
    
    public IEnumerable<IngameEntityPoint> CatchablePoints
    {
        get { return catchablePoints; }
    }
    
    public Vector2 CatchableInsidePointLastProcessedWorldPosition {
        get;
        private set;
    }
    
    /// <summary>
    /// The damage rate is exposed for others to apply. CollidingWithPlayer only relays the contact
    /// to EventCollidedWithPlayer.
    /// </summary>
    public float DamageToPlayerPerSecond { get { return damageToPlayerPerSecond; } }
    
    public void CollidingWithPlayer (PlayerShip playerShip)
    {
        if (EventCollidedWithPlayer != null) {
            EventCollidedWithPlayer (playerShip);
        }
    }

    public bool Ghostlike
    {
        get
        {
            return _ghostlike;
        }
        set
        {
            if (_ghostlike == value)
            {
                return;
            }
            _ghostlike = value;
            if (_ghostlike)
            {
                // A ghostlike entity leaves the collision manager. Turning it back re-registers it
                // only when it is solid.
                UnregisterEntity ();
            }
            else
            {
                RegisterEntity ();
            }

            // When the entity is not ghostlike, null colors are passed to each shape's
            // RefreshColors.
            Color? color = _ghostlike ? (Color?)visualSettings.GhostlikeColor : null;
            Color? glowColor = _ghostlike ? (Color?)visualSettings.GhostlikeColorGlow : null;
            foreach (var ingameElement in allShapes) {
                ingameElement.RefreshColors(color, null, glowColor);
            }
        }
    }

    public bool CheckCollision (Vector2 previousWorldPosition, Vector2 currentWorldPosition)
    {
        // Ignored shapes are skipped, and the first shape that reports a hit ends the search.
        foreach (var shape in allShapes) {
            if (shape.IgnoreShape) {
                continue;
            }
            if (shape.CheckCollision (previousWorldPosition, currentWorldPosition)) {
                return true;
            }
        }
        return false;
    }

    public void RefreshCollisionPoints ()
    {
        // Re-registering rebuilds the catchable point list from the shapes' current points and
        // ignore flags.
        UnregisterEntity ();
        RegisterEntity ();
    }

    private bool EntityShouldBeRegistered {
        get {
            // A non-solid entity is never registered, whatever its ghostlike state.
            return solid && !_ghostlike;
        }
    }
    
    private bool EntityPointsShouldBeRegistered {
        get {
            // Points can only be added once the entity itself is registered, which RegisterEntity
            // ensures before calling RegisterPoints.
            return collisionManager != null && collisionManager.IsEntityRegistered (this);
        }
    }

    private void RegisterEntity ()
    {
        if (collisionManager == null) {
            return;
        }
        if (!EntityShouldBeRegistered) {
            return;
        }

        // Already registered?
        if (collisionManager.IsEntityRegistered (this)) {
            return;
        }

        // Register entity
        collisionManager.RegisterEntity (this);

        // Register collected points
        RegisterPoints ();

        // Hook events
        foreach (var shape in allShapes) {
            // Shape ignore changes are followed only while the entity is registered.
            // UnregisterEntity removes these handlers.
            shape.EventIgnoreShapeStatusChanged += OnIgnoreShapeStatusChanged;
        }
    }
    
    private void UnregisterEntity ()
    {
        if (collisionManager == null) {
            return;
        }
        if (!collisionManager.IsEntityRegistered (this)) {
            return;
        }
        
        // Unregister entity and points
        collisionManager.UnregisterEntityAndPoints (this);
        // The local list is cleared in step with the manager's removal of the points.
        catchablePoints.Clear ();
        
        // Unhook events
        foreach (var shape in allShapes) {
            shape.EventIgnoreShapeStatusChanged -= OnIgnoreShapeStatusChanged;
        }
    }

    private void RegisterPoints ()
    {
        if (!EntityPointsShouldBeRegistered) {
            return;
        }
        for (int shapeIndex = 0; shapeIndex < allShapes.Length; shapeIndex++) {
            RegisterShape (shapeIndex);
        }
    }
    
    private void UnregisterPoints ()
    {
        if (collisionManager == null) {
            return;
        }
        if (!collisionManager.IsEntityRegistered (this)) {
            return;
        }
        // Removes all of the entity's points but leaves the entity itself registered.
        collisionManager.UnregisterPoints (this);
        catchablePoints.Clear ();
    }

    private void RegisterShape (int shapeIndex)
    {
        var shape = allShapes [shapeIndex];
        if (shape.IgnoreShape) {
            return;
        }

        // Find catchable points
        var catchablePoints = new List<IngameEntityPoint> ();
        // The point count is read once, before the loop starts.
        for (int count = shape.PointCount, pointIndex = 0; pointIndex < count; pointIndex++) {
            if (shape.IsPointCatchable (pointIndex)) {
                var point = new IngameEntityPoint(this, shapeIndex, pointIndex);
                // Each point goes both into the entity-wide list and into a local list holding
                // only this shape's new points.
                this.catchablePoints.Add (point);
                collisionManager.RegisterPoint (point);
                catchablePoints.Add (point);
            }
        }
        // Only the newly added points of this shape are checked against the nets.
        collisionManager.CheckNewEntityNetsDamageOverlap (catchablePoints);
    }
    
    private void UnregisterShape (int shapeIndex)
    {
        if (collisionManager == null) {
            return;
        }
        if (!collisionManager.IsEntityRegistered (this)) {
            return;
        }
        collisionManager.UnregisterPoints (this, shapeIndex);
        // Drops only this shape's points from the entity-wide list.
        catchablePoints.RemoveAll ((IngameEntityPoint ingameEntityPoint) => ingameEntityPoint.ShapeIndex == shapeIndex);
    }
    
    private void OnIgnoreShapeStatusChanged (AbstractShape shape)
    {
        // The array index matches the index used when the points were registered.
        var shapeIndex = Array.IndexOf (allShapes, shape);
        if (shape.IgnoreShape) {
            UnregisterShape (shapeIndex);
        } else {
            RegisterShape (shapeIndex);
        }
    }
    
    // ------------------
    // Area

    public float BoundingRadius
    {
        get
        {
            if (overridingBoundingRadius > 0){
                return overridingBoundingRadius;
            }
            // Takes the largest radius among the non-ignored shapes. If every shape is ignored,
            // LINQ's Max throws on the empty sequence.
            return allShapes.Where(shape => !shape.IgnoreShape).Select(shape => shape.BoundingRadius).Max();
        }
    }

    public float EffectRadius
    {
        get {
            if (overridingEffectRadius > 0){
                return overridingEffectRadius;
            }
            // Without an override, the effect radius is the bounding radius plus the protection
            // circle's extra radius.
            return BoundingRadius + SingletonMonoBehaviour<VisualSettings>.Instance.ProtectionCircleExtraRadius;
        }
    }

    public Rect FullAssignedArea
    {
        get
        {
            return _assignedArea;
        }
        set
        {
            if (_assignedArea == value)
            {
                return;
            }
            _assignedArea = value;
            UpdateUseableArea();
        }
    }

    public float BorderOffset
    {
        get
        {
            return borderOffset;
        }
        set
        {
            if (borderOffset == value)
            {
                return;
            }
            borderOffset = value;
            UpdateUseableArea();
        }
    }

    private void UpdateUseableArea ()
    {
        // The offsets add up before the sum is passed negated to CreateExtendedRect. For example,
        // a borderOffset of 0.5, an AreaBorder of 1 and a BoundingRadius of 2 pass -3.5.
        var offset = borderOffset;
        if (!ignoreBorder) {
            offset += AreaBorder;
        }
        if (!ignoreBoundingRadius) {
            offset += BoundingRadius;
        }
        UseableArea = _assignedArea.CreateExtendedRect (-offset);
    }

    public Rect UseableArea
    {
        get
        {
            return _useableArea;
        }
        private set
        {
            if (_useableArea == value)
            {
                return;
            }
            _useableArea = value;
            // A changed area clamps the current position at once, without raising
            // EventCollidedWithSolid.
            transform.position = ClampInUseableArea (transform.position);
        }
    }
    
    // ------------------------
    // Net damage

    public void PointAddedToNet(PlayerNet net)
    {
        if (!pointsInNet.ContainsKey(net))
        {
            // Keeps a point count per net. The start event fires only when a net's count reaches
            // 1.
            pointsInNet[net] = 1;
        }
        else
        {
            ++pointsInNet[net];
        }
        if (pointsInNet[net] == 1 && EventTouchedByNetStarted != null) {
            EventTouchedByNetStarted.Invoke(net);
        }
    }

    public void PointRemovedFromNet(PlayerNet net)
    {
        // The end event fires when a net's count drops back to 0.
        --pointsInNet[net];
        if (pointsInNet[net] == 0 && EventTouchedByNetEnded != null) {
            EventTouchedByNetEnded.Invoke(net);
        }
    }

    public bool TouchesAnyNet
    {
        get
        {
            // A net counts only while at least one point of this entity lies in it.
            return pointsInNet.Any(netWithPointCount => netWithPointCount.Value > 0);
        }
    }

    public bool NoScreenCollisionChecks
    {
        get
        {
            return noScreenCollisionChecks;
        }
        set
        {
            // Toggling the flag does not re-clamp the current position.
            noScreenCollisionChecks = value;
        }
    }
    
    private Dictionary<PlayerNet, int> pointsInNet;

    public bool Frozen {
        get;
        set;
    }

    private Rect _assignedArea;
    private Rect _useableArea;
    
    /// <summary>
    /// The explicit interface member hands out the component's own transform.
    /// </summary>
    Transform IIngameEntity.transform
    {
        get { return transform; }
    }

}
