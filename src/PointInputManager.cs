using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Turns Unity touches into began, update and ended events per finger id. Mouse queries are only
/// active off mobile.
/// </summary>
public class PointInputManager : SingletonMonoBehaviour<PointInputManager>
{
    public delegate void TouchDelegate(int fingerId, Touch touch);
    public delegate void TouchDelegateEnded(int fingerId);

    public event TouchDelegate EventTouchBegan, EventTouchUpdate;
    public event TouchDelegateEnded EventTouchEnded;

    public Touch[] Touches { get; private set; }
    public bool UseTouch { get; private set; }
    public bool UseMouse { get { return !UseTouch; } }
    public Vector2? SimulatedMousePositionScreen { get; set; }

    /// The name of the axis used by the input manager for scroll wheel input.
    [SerializeField] private string scrollWheelAxisName = "Mouse ScrollWheel";

    /// The name of the axis used by the input manager for mouse horizontal change.
    /// Useful for locking the mouse.
    [SerializeField] private string mouseXAxisName = "Mouse X";

    /// The name of the axis used by the input manager for mouse vertical change.
    /// Useful for locking the mouse.
    [SerializeField] private string mouseYAxisName = "Mouse Y";

    private Camera mainCamera;
    private List<int> touchFingerIdsLastFrame;

    private void Awake()
    {
        // Chosen once; mobile platforms use touch, all others the mouse.
        UseTouch = Application.isMobilePlatform;
        Touches = new Touch[0];
        touchFingerIdsLastFrame = new List<int>();

        mainCamera = Camera.main;
    }

    private void Update()
    {
        // In mouse mode nothing runs per frame and Touches stays an empty array.
        if (UseTouch)
        {
            Touches = Input.touches;

            foreach (Touch touch in Touches)
            {
                // A finger unknown last frame but already Moved or Stationary still gets a Began,
                // so listeners see its start. One already Ended or Canceled gets no event.
                if (!touchFingerIdsLastFrame.Contains(touch.fingerId) && touch.phase != TouchPhase.Began)
                {
                    if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        if (EventTouchBegan != null)
                        {
                            EventTouchBegan(touch.fingerId, touch);
                        }
                    }
                    
                    continue;
                }

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        if (EventTouchBegan != null)
                        {
                            EventTouchBegan(touch.fingerId, touch);
                        }
                        break;

                    case TouchPhase.Moved:
                        if (EventTouchUpdate != null)
                        {
                            EventTouchUpdate(touch.fingerId, touch);
                        }
                        break;

                    case TouchPhase.Ended:
                    // A final Update carries the last position before Ended is raised.
                    case TouchPhase.Canceled:
                        if (EventTouchUpdate != null)
                        {
                            EventTouchUpdate(touch.fingerId, touch);
                        }

                        if (EventTouchEnded != null)
                        {
                            EventTouchEnded(touch.fingerId);
                        }

                        break;
                }
            }

            // If last frame a finger (touch) was touching the screen, and now isn't there
            if (EventTouchEnded != null)
            {
                // Raises Ended for every id present last frame but absent now.
                foreach (int touchFingerIdLastFrame in touchFingerIdsLastFrame)
                {
                    if (!Touches.Any(touch => touch.fingerId == touchFingerIdLastFrame))
                    {
                        EventTouchEnded(touchFingerIdLastFrame);
                    }
                }
            }

            // Rebuilt after all events so next frame compares against this one; fingers that just
            // ended are left out, as their Ended was raised already.
            touchFingerIdsLastFrame.Clear();
            touchFingerIdsLastFrame.AddRange(Touches.Where(touch => touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled).Select(touch => touch.fingerId));
        }
    }

    public Touch GetTouch(int fingerId)
    {
        // First throws InvalidOperationException when no touch has that id this frame.
        return Touches.First(touch => touch.fingerId == fingerId);
    }

    public bool GetMouseButton(int button)
    {
        // Always false in touch mode.
        return UseMouse && Input.GetMouseButton(button);
    }

    public bool GetMouseButtonDown(int button)
    {
        return UseMouse && Input.GetMouseButtonDown(button);
    }

    public bool GetMouseButtonUp(int button)
    {
        return UseMouse && Input.GetMouseButtonUp(button);
    }

    /// Property that returns the scroll wheel value
    public float ScrollWheelDelta
    {
        get { return Input.GetAxis(scrollWheelAxisName); }
    }

    /// Property that gets the change of mouse position.
    public Vector2 LockedMouseDelta
    {
        get{ return new Vector2(Input.GetAxis(mouseXAxisName), Input.GetAxis(mouseYAxisName));}
    }

    public void SetSimulatedMousePositionWorld(Vector2 mousePositionWorld)
    {
        // The Vector3 screen point is stored as a Vector2, dropping depth.
        SimulatedMousePositionScreen = mainCamera.WorldToScreenPoint(mousePositionWorld);
    }

    public Vector2 MousePosition
    {
        // The simulated position overrides the real mouse until it is set back to null.
        get { return SimulatedMousePositionScreen ?? Input.mousePosition; }
    }
}
