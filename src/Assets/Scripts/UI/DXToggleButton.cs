/*
 * Touch toggle. When a touch begins on this object's 2D collider, it flips its state at most once
 * per frame and tints its SpriteRenderer green for on and red for off. It then runs the callback
 * that matches the new state.
 */
using UnityEngine;

/// <summary>
/// Wrap button to test click without UnityGUI
/// </summary>
public class DXToggleButton : MonoBehaviour
{
    bool _on;
    SpriteRenderer _renderer;

    public EventDelegate OnTurnOnCallback;
    public EventDelegate OnTurnOffCallback;

    public Camera EventCamera;

    void Start ()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }

	// Update is called once per frame
	void Update ()
 	{
        bool callback = ProcessTouch();
        if (callback)
            ToggleState();
	}
    
    bool CheckClicking (Vector3 at)
    {
        var raycastHit =
            Physics2D.Raycast(EventCamera.ScreenToWorldPoint(at), Vector2.zero);

        return raycastHit.transform == this.transform;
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

    /// <summary>
    /// Changes the state and tint without running callbacks, so it can set a starting state
    /// quietly; the sprite keeps its own color until this is first called.
    /// </summary>
    public void SetState (bool on)
    {
        this._on = on;
        
        Color targetColor = _on == true ? Color.green : Color.red;

        if (_renderer)
            _renderer.color = targetColor;
    }

    public void ToggleState()
    {
        SetState (!_on);

        // The callback is chosen after the flip, so turning on runs OnTurnOnCallback.
        if (_on && OnTurnOnCallback != null)
            OnTurnOnCallback.Execute ();
        else if (!_on && OnTurnOffCallback != null)
            OnTurnOffCallback.Execute ();
    }
}
