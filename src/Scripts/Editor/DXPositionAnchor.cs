/*
 * Start places the object at AnchorPoint in ActiveCamera's viewport with z 0, where (0.5, 0.5) is
 * the center; the context command saves the current position as that point.
 */
using UnityEngine;

public class DXPositionAnchor : MonoBehaviour
{
    public Vector2 AnchorPoint;
    public Camera ActiveCamera;
    
    // Use this for initialization
    void Start ()
    {
        if (ActiveCamera == null)
            return;

        var worldPos = ActiveCamera.ViewportToWorldPoint(AnchorPoint);
        worldPos.z = 0;
        transform.position = worldPos;
    }
    
    [ContextMenu("Set Anchor Point")]
    public void SetAnchorPoint ()
    {
        if ( ActiveCamera )
            this.AnchorPoint = ActiveCamera.WorldToViewportPoint(transform.position);
    }
}
