using UnityEngine;

namespace IXTEVIO.Views
{
    // An on/off switch: shows OnLook while on, OffLook while off
    public class ToggleUIButton : MonoBehaviour
    {
        public GameObject OnLook;
        public GameObject OffLook;

        private bool _isOn = true;

        public bool IsOn
        {
            get { return _isOn; }
        }

        public void Switch()
        {
            _isOn = !_isOn;
            OnLook.SetActive(_isOn);
            OffLook.SetActive(!_isOn);
        }
    }
}
