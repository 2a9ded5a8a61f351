/*
 * Horizontal on-screen stick. A finger that begins on its 2D collider is captured; as it moves,
 * the knob follows it sideways within MovementZone of its start point, and the offset becomes an
 * axis of -1, 0 or 1. On release the knob snaps back. When no touches exist, the Horizontal input
 * axis is read instead.
 */
using UnityEngine;

/// <summary>
/// Touch Joystick
/// </summary>
public class DXThumbstick : DXButtonBase
{
    Vector2 _thumbOrigin;
    /// <summary>
    /// -1 means no finger is captured, and only one finger is tracked at a time.
    /// </summary>
    int _capturedTouchId = -1;

    float _axis;

    public Transform SelfTransform
    {
        get 
        {
            return this._transform;
        }
    }

    public float DeadZone = 20;
    public float MovementZone = 100;
		
    protected override void Start ()
    {
        base.Start ();
        // base.Start must run first because it sets _transform.
        _thumbOrigin = _transform.position;
    }

    void UpdateAxis(Vector2 position)
    {
        var distance = position - _thumbOrigin;

        // Example with DeadZone 20: an offset of -35 gives -1, an offset of 15 gives 0, and an
        // offset of 21 gives 1, all in world units.
        if (Mathf.Abs(distance.x) > DeadZone)
        {
            _axis = distance.x < 0 ? -1 : 1;
        }
        else
        {
            _axis = 0;
        }
    }

    void OnTouchStart (Touch touch)
    {
        if (_capturedTouchId != -1)
            return;
						
        bool started = OnMouseStart (touch.position);

        if (started)
            _capturedTouchId = touch.fingerId;	
    }

    void OnTouchMoved (Touch touch)
    {
        if (_capturedTouchId == touch.fingerId)
            OnMouseMoving (touch.position);			
    }

    void OnTouchEnded (Touch touch)
    {
        if (touch.fingerId == _capturedTouchId)
        {
            _capturedTouchId = -1;
            OnMouseEnded ();
        }
    }

    bool OnMouseStart (Vector3 at)
    {
        var raycastHit =
            Physics2D.Raycast(_input.EventCamera.ScreenToWorldPoint(at), Vector2.zero);

        return raycastHit.transform == this.transform;
    }

    void OnMouseMoving (Vector3 at)
    {
        var datPoint = _input.EventCamera.ScreenToWorldPoint(at);
        // Clamping x and pinning y keep the knob on a horizontal track; with MovementZone 100 it
        // moves at most 100 world units to either side of the origin.
        datPoint.x = Mathf.Clamp (datPoint.x, _thumbOrigin.x - MovementZone, _thumbOrigin.x + MovementZone);
        datPoint.y = _thumbOrigin.y;
        datPoint.z = 0;
        _transform.position = datPoint;

        UpdateAxis (datPoint);
    }

    void OnMouseEnded ()
    {
        // Return the original position
        _transform.position = _thumbOrigin;
        _axis = 0;
    }

    public void OnPointerUp (Touch t)
    {
        _transform.position = _thumbOrigin;
        _axis = 0;
    }

    // Update is called once per frame
    void Update ()
    {
        if (Input.touchCount > 0)
        {
            ProcessTouch ();
        } 
        else 
        {
            // Runs on every frame without touches, so it overwrites any value set by SetAxis or
            // left by the stick.
            ProcessJoystick();	
        }

    }

    void ProcessTouch ()
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            var t = Input.GetTouch(i);
						
            switch (t.phase)
            {
                 case TouchPhase.Began:
                    OnTouchStart(t);
                    break;
                
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    OnTouchMoved(t);
                    break;

                // Ended and Canceled phases land here, and only the captured finger releases the
                // stick.
                default:
                    OnTouchEnded(t);
                    break;
                
            }
        }
    }

    void ProcessJoystick ()
    {
        _axis = Input.GetAxisRaw("Horizontal");
    }

    public float GetAxis ()
    {
        return _axis;
    }

    public void SetAxis (float axis)
    {
        this._axis = axis;
    }
}
