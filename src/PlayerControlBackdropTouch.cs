/*
 * Backdrop control that, while enabled, moves the player object and every ship to each updated
 * touch point; it reports activation whenever touch input is in use.
 */
using UnityEngine;

public class PlayerControlBackdropTouch : PlayerControlBase
{
    private PointInputManager pointInputManager;

    // code start

    protected override void Awake()
    {
        base.Awake();
        pointInputManager = PointInputManager.Instance;
    }

    private void OnEnable()
    {
        // Subscribing only while enabled keeps an inactive control from moving the ships.
        pointInputManager.EventTouchUpdate += OnTouchUpdate;
    }
    
    private void OnDisable()
    {
        pointInputManager.EventTouchUpdate -= OnTouchUpdate;
    }

    private void OnTouchUpdate(int fingerId, Touch touch)
    {
        transform.position = mainCamera.ScreenToWorldPoint(touch.position);
        foreach (PlayerShip playerShip in player.PlayerShips) {
            playerShip.MoveTo(transform.position);
        }
    }

    public override bool CheckActivation()
    {
        return pointInputManager.UseTouch;
    }

    public override bool Backdrop
    {
        get { return true; }
    }
}
