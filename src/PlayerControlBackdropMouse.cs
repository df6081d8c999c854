/*
 * Backdrop control that moves the player object to the mouse's world position every frame and
 * sends every ship there. It activates on mouse movement, a button press or scrolling, unless
 * touch is in use.
 */
using UnityEngine;

public class PlayerControlBackdropMouse : PlayerControlBase
{
    private PointInputManager pointInputManager;

    // code start

    private Vector2 previousMousePosition;

    protected override void Awake()
    {
        base.Awake();
        pointInputManager = PointInputManager.Instance;
    }

    private void Update()
    {
        transform.position = mainCamera.ScreenToWorldPoint(Input.mousePosition);

        foreach (PlayerShip playerShip in player.PlayerShips) {
            playerShip.MoveTo(transform.position);
        }
    }

    public override bool CheckActivation()
    {
        if (pointInputManager.UseTouch) {
            return false;
        }
        // The stored position is refreshed on every poll, so only movement since the previous
        // check counts.
        bool ret = previousMousePosition != (Vector2) Input.mousePosition
            || pointInputManager.GetMouseButtonDown(0)
            || pointInputManager.GetMouseButtonDown(1)
            || pointInputManager.ScrollWheelDelta != 0;
        previousMousePosition = Input.mousePosition;
        return ret;
    }

    public override bool Backdrop
    {
        get { return true; }
    }
}
