// Stand-in for NGUI's scrolling (UIScrollView, UICenterOnChild, UIDragScrollView, UIGrid laying out its cells): content moves, no drawing.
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
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    // The child takes the next cell: to the right in a row, or downwards in a column.
    public void AddChild(Transform trans)
    {
        trans.parent = transform;
        int index = transform.childCount - 1;
        trans.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(index * cellWidth, 0f, 0f) : new Vector3(0f, -index * cellHeight, 0f);
    }
}
