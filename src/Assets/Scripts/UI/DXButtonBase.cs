using UnityEngine;

/// <summary>
/// A Null implementation of a clickable button
/// This class is just a base for another button implementation 
/// (e.g A Thumbstick)
/// </summary>
public abstract class DXButtonBase : MonoBehaviour
{
    /// <summary>
    /// Subclasses that override Start must call base.Start, or _transform and _input stay null.
    /// </summary>
    protected Transform _transform;
    protected DXGameInput _input;
    
    protected virtual void Start ()
    {
        _transform = transform;
        // Found by searching parents. It is null when no DXGameInput sits above this button.
        _input = GetComponentInParent<DXGameInput>();
    }
}
