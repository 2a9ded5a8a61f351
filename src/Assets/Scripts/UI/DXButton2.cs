/*
 * Tap button that works without UI events. Each frame it checks touches that began in that frame
 * and fires OnClick at most once per frame when one of them lands on this object's 2D collider.
 */
using UnityEngine;

/// <summary>
/// Wrap button to test click without UnityGUI
/// </summary>
public class DXButton2 : MonoBehaviour
{
    public Camera	EventCamera;
    public EventDelegate OnClick;
    
    private Transform _transform;
    
    
    void Start()
    {
        _transform = transform;
    }
    
    void Update()
    {
        bool canCallback = false;
        if (Input.touchCount > 0)
        {
            canCallback = ProcessTouch();
        }

        // If OnClick is unset, taps are still detected but nothing runs.
        if (canCallback && OnClick != null)
            OnClick.Execute();
    }
    
    bool CheckClicking (Vector3 at)
    {
        var raycastHit =
            Physics2D.Raycast(EventCamera.ScreenToWorldPoint(at), Vector2.zero);
        return raycastHit.transform == _transform;
    }  
    
    bool ProcessTouch()
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            var t = Input.GetTouch(i);
            
            if (t.phase == TouchPhase.Began)
            {
                bool callback = CheckClicking( t.position );
                if (callback)
                    return callback;
            }
        }

        return false;
    }
}
