using UnityEngine;

namespace IXTEVIO.Views
{
    // The name and HP bar shown with a fighter
    public class ParticipantProfileUI : MonoBehaviour
    {
        public UILabel NameLabel;
        public UIProgressBar HPBar;

        public void SetDisplay(string displayName)
        {
            NameLabel.text = displayName;
        }

        public void UpdateHPBar(float ratio)
        {
            HPBar.value = Mathf.Clamp01(ratio);
        }
    }
}
