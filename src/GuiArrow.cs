/*
 * Draws a polygon arrow between two points. Refresh stretches the polygon's first two points to
 * the arrow length, places the transform at the target end pulled back by toOffset, and rotates it
 * along the line. Show and Hide only toggle the game object, and SetTransparency recolors the
 * polygon.
 */
using UnityEngine;

public class GuiArrow : MonoBehaviour
{
    [SerializeField]
    private float fromOffset;

    [SerializeField]
    private float toOffset;

    [SerializeField]
    private float minLength = 1.5f;

    private ShapePolygon polygon;
    
    private void Awake ()
    {
        polygon = GetComponent<ShapePolygon>();
    }

    public void Hide ()
    {
        if (!Visible) {
            return;
        }
        
        gameObject.SetActive(false);
    }
    
    public void Show ()
    {
        if (Visible) {
            return;
        }
        
        gameObject.SetActive(true);
    }
    
    public bool Visible {
        get {
            return gameObject.activeInHierarchy;
        }
    }

    public void Refresh (Vector2 from, Vector2 to)
    {
        var straight = (to - from).normalized;
        // The length is the distance minus both offsets, but never less than minLength. For
        // example, a distance of 5 with offsets of 1 and 1 gives 3, while a distance of 3 gives
        // the 1.5 minimum.
        var length = Mathf.Max(minLength, Vector2.Distance(from, to) - fromOffset - toOffset);
        to -= straight * toOffset;

        transform.position = to;
        polygon.Point[0] = polygon.Point[0].Change3(length, null, null);
        polygon.Point[1] = polygon.Point[1].Change3(length, null, null);
        polygon.Refresh();
        
        // The angle uses the reversed direction, so the polygon's local +x axis points from the
        // placed end back toward from.
        transform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(-straight.y, -straight.x) * Mathf.Rad2Deg);
    }

    public void SetTransparency (float transparency)
    {
        polygon.RefreshColors(transparency);
    }
}
