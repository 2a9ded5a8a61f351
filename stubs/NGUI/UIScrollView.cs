// Stand-in for NGUI's scrolling (UIScrollView, UICenterOnChild, UIDragScrollView, UIGrid): content moves, no drawing.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    private Vector3 _origin;

    void Awake()
    {
        _origin = transform.position;
    }

    public void ResetPosition()
    {
        transform.position = _origin;
    }

    // Moves the content so that the target sits where the view's centre is.
    public void CenterOn(Transform target)
    {
        Vector3 offset = _origin - target.position;
        offset.z = 0f;
        transform.position += offset;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject { get; private set; }

    public void CenterOn(Transform target)
    {
        centeredObject = target.gameObject;
        UIScrollView scrollView = GetComponentInParent<UIScrollView>();
        if (scrollView) scrollView.CenterOn(target);
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UIGrid : MonoBehaviour
{
    public void AddChild(Transform trans)
    {
        trans.parent = transform;
    }
}
