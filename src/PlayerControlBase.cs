/*
 * Shared base for input controls on the Player's GameObject. Awake fetches the singletons and the
 * Player and shifts helperCameraOffset by the player's Z offset; derived controls clamp distances
 * and report changes through these helpers.
 */
using System;
using UnityEngine;

public abstract class PlayerControlBase : MonoBehaviour
{
    private const float MinDistanceChangeEpsilon = 0.001f;

    protected GuiManager guiManager;
    protected Settings settings;
    protected Player player;
    protected Camera mainCamera;
    protected SfxManager sfxManager;

    [SerializeField]
    private bool useable = true;

    [SerializeField]
    protected float helperCameraOffset = 0.1f;

    public bool Useable { get { return useable; } }

    protected virtual void Awake()
    {
        guiManager = GuiManager.Instance;
        settings = Settings.Instance;
        sfxManager = SfxManager.Instance;
        player = GetComponent<Player>();
        helperCameraOffset += player.OffsetZ;
        mainCamera = Camera.main;
    }

    protected float ClampShipDistance(float shipDistance)
    {
        // While distance changes are blocked, the current target is returned, so no change is
        // made.
        if (!player.DistanceChangeAllowed) {
            return player.TargetShipDistance;
        }
        return Mathf.Clamp(shipDistance, player.MinShipDistance, player.MaxShipDistance);
    }

    protected void DistanceChanged(float newShipDistance, float originalShipDistance)
    {
        // Changes under 0.001 are ignored: no sound plays and nothing is recomputed.
        if (Math.Abs(newShipDistance - originalShipDistance) < MinDistanceChangeEpsilon) {
            return;
        }
        // The sound receives the distance as a fraction of the maximum: 7 of 14 gives 0.5.
        sfxManager.PlayerNetDistanceChanged(newShipDistance / player.MaxShipDistance, player.transform.position.x);
        player.UpdateShipDistance();
    }

    public abstract bool CheckActivation();

    public virtual bool Backdrop
    {
        get { return false; }
    }
}
