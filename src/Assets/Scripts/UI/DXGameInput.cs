/*
 * Static input facade: Awake stores this object in Instance, and the static methods read its
 * Action, Jump and thumbstick controls, reporting false or 0 while the object is inactive in the
 * hierarchy.
 */
using UnityEngine;
using IXTEVIO.Enums;

/// <summary>
/// Facade Button Input
/// </summary>
public class DXGameInput : MonoBehaviour
{
    public static DXGameInput Instance
    {
        get;
        private set;
    }

    public Camera EventCamera;
    
    public DXButton ActionButton;
    public DXButton JumpButton;
    public DXThumbstick ThumbStickButton;

    // Use this for initialization
    void Awake ()
    {
        // A later Awake replaces the stored instance, and static calls made before any Awake find
        // Instance null.
        Instance = this;
    }

    public static bool GetButtonDown(ButtonName btnName)
    {
        if (!Instance.gameObject.activeInHierarchy)
            return false;

        if (btnName == ButtonName.Action)
            return Instance.ActionButton.IsPressed();

        if (btnName == ButtonName.Jump)
            return Instance.JumpButton.IsPressed();

        // ButtonName values other than Action and Jump report false.
        return false;
    }

    public static float GetAxis()
    {
        if (!Instance.gameObject.activeInHierarchy)
            return 0;

        return Instance.ThumbStickButton.GetAxis();
    }

    public static void ResetAxis ()
    {
        Instance.ThumbStickButton.SetAxis(0);
    }


}
