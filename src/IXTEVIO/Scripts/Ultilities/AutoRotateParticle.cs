/*
 * Keeps this object's local Y rotation at its starting angle, turned back by 180 degrees while the
 * parent is mirrored through a negative world X scale.
 */
using UnityEngine;

public class AutoRotateParticle : MonoBehaviour
{
    private Transform _self;
    private Transform _parent;
    private float _originRotationY;

    void OnEnable()
    {
        if (!_self)
        {
            _self = transform;
            _originRotationY = _self.localRotation.eulerAngles.y;
        }
        if (!_parent)
        {
            _parent = _self.parent;
        }
    }

    void LateUpdate()
    {
        Rotate();
    }

    void Rotate()
    {
        var flipRate = _parent.lossyScale.x < 0 ? -1 : 1;
        if (flipRate < 0)
        {
            // For example, a starting angle of 30 becomes -150 while flipped.
            _self.localRotation = Quaternion.Euler(0, _originRotationY - 180, 0);
        }
        else
        {
            _self.localRotation = Quaternion.Euler(0, _originRotationY, 0);
        }
    }
}
