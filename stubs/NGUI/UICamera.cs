// Stand-in for NGUI's selection and input widgets (UICamera, UIKeyNavigation, UIInput, UIProgressBar, RealTime).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    private static GameObject _selectedObject;

    public static GameObject selectedObject
    {
        get { return _selectedObject; }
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

    void OnEnable()
    {
        GameObject selected = UICamera.selectedObject;
        if (startsSelected && (!selected || !selected.activeInHierarchy)) UICamera.selectedObject = gameObject;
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
        set { _value = Mathf.Clamp01(value); }
    }
}

public static class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }

    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
