/*
 * Reports an on-screen pointer button, together with the matching Input Manager button, to
 * GameInputs under one ButtonName.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using IXTEVIO.Controllers;
using IXTEVIO.Enums;

public class ButtonHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public ButtonName Name;

    string buttonName;
    bool _down;
    void Start()
    {
        GameInputs.RegisterButton(this);
        buttonName = Name.ToString();
    }

    /// <summary>
    /// Clearing _down every LateUpdate means a pointer press reads as down only in the frame it
    /// arrives.
    /// </summary>
    void LateUpdate()
    {
        _down = false;
        GameInputs.SetButtonStatus(Name, IsDown());
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _down = true;
        GameInputs.SetButtonStatus(Name, IsDown());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _down = false;
        GameInputs.SetButtonStatus(Name, IsDown());
    }

    public bool IsDown()
    {
        // The Input Manager button counts only when no touches are active; buttonName must name a
        // configured button, or GetButtonDown throws ArgumentException.
        return _down || ( Input.touchCount == 0 && Input.GetButtonDown(buttonName));
    }
}
