/*
 * Reports a press on this frame, either from a touch that began over this object's 2D collider or,
 * when there are no touches, from the named Input Manager button.
 */
using UnityEngine;

public class DXButton : DXButtonBase
{
    public string ButtonName;

    public bool IsPressed()
    {
        if (Input.touchCount > 0)
        {
            return ProcessTouch();
        }
        else
        {
            return ProcessOtherInputs();
        }
    }

    private bool CheckClicking(Vector3 at)
    {
        // A zero-direction raycast returns the collider under the point; with no hit the transform
        // is null and the check fails.
        var colliderClicked = Physics2D.Raycast(_input.EventCamera.ScreenToWorldPoint(at), Vector2.zero)
            .transform;
        return colliderClicked == transform;
    }

    private bool ProcessTouch()
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch t = Input.GetTouch(i);
            if (t.phase == TouchPhase.Began)
            {
                var pressed = CheckClicking(t.position);
                if (pressed)
                    return pressed;
            }
        }
        return false;
    }

    private bool ProcessOtherInputs()
    {
        return Input.GetButtonDown(ButtonName);
    }
}
