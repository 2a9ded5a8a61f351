// Stand-in for NGUI's selection and input widgets (UICamera, UIKeyNavigation with arrow-key and Return navigation, UIInput, UIProgressBar, RealTime).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    private static GameObject _selectedObject;

    public static GameObject selectedObject
    {
        get { return _selectedObject; }
        // NGUI's setter also sends OnSelect(false) to the old selection and OnSelect(true) to the
        // new one; this stub sends neither.
        set
        {
            _selectedObject = value;
            UIKeyNavigation.current = value ? value.GetComponent<UIKeyNavigation>() : null;
        }
    }
}

public class UIKeyNavigation : MonoBehaviour
{
    public static UIKeyNavigation current;

    public bool startsSelected;

    // A key moves the selection once, however many navigations see it in that frame.
    private static int _handledFrame = -1;

    void OnEnable()
    {
        GameObject selected = UICamera.selectedObject;
        if (startsSelected && (!selected || !selected.activeInHierarchy)) UICamera.selectedObject = gameObject;
    }

    // While this one is current: an arrow key selects the nearest other active navigation that way
    // (within 45 degrees), Return clicks the selected object.
    void Update()
    {
        if (current != this || _handledFrame == Time.frameCount) return;
        if (Input.GetKeyDown(KeyCode.Return))
        {
            _handledFrame = Time.frameCount;
            UICamera.selectedObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            return;
        }
        float x = Input.GetKeyDown(KeyCode.RightArrow) ? 1f : Input.GetKeyDown(KeyCode.LeftArrow) ? -1f : 0f;
        float y = Input.GetKeyDown(KeyCode.UpArrow) ? 1f : Input.GetKeyDown(KeyCode.DownArrow) ? -1f : 0f;
        if (x == 0f && y == 0f) return;
        _handledFrame = Time.frameCount;
        UIKeyNavigation nearest = null;
        float best = float.MaxValue;
        foreach (UIKeyNavigation other in FindObjectsOfType<UIKeyNavigation>())
        {
            Vector3 delta = other.transform.position - transform.position;
            float along = delta.x * x + delta.y * y;
            float distance = delta.x * delta.x + delta.y * delta.y;
            if (other == this || along <= 0f || along * along < distance / 2f || distance >= best) continue;
            nearest = other;
            best = distance;
        }
        if (nearest) UICamera.selectedObject = nearest.gameObject;
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;

    [SerializeField] private string _value = "";

    public string value
    {
        get { return _value; }
        set
        {
            _value = value;
            if (label) label.text = _value;
        }
    }

    public void RemoveFocus()
    {
        if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
    }
}

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] private float _value = 1f;

    public float value
    {
        get { return _value; }
        // Unlike NGUI's bar, setting the value here only stores it: no foreground widget is
        // resized and no onChange is fired.
        set { _value = Mathf.Clamp01(value); }
    }
}

public static class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }

    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
