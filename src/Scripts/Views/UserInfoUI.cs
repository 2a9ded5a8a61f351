using UnityEngine;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
    // A player's card: name, level and hero (lobby, game over)
    public class UserInfoUI : MonoBehaviour
    {
        public UILabel NameLabel;
        public UILabel LevelLabel;
        public UILabel EXPLabel;
        public FighterCustomization Customization;
        public Animator CharacterAnimator;

        public string DisplayName { get; private set; }

        // Another player, from the init state it sent
        public void SetDisplay(string displayName, GameState state)
        {
            SetName(displayName, state.GetInt("lvl", 1));
            Customization.Init(state);
        }

        // The local player, from the saved progress
        public void SetDisplay2(string displayName)
        {
            SetName(displayName, UserProgress.CurrentSaved.Level);
            Customization.Init();
        }

        public void SetDisplayEXP(int exp)
        {
            EXPLabel.text = "+" + exp + " EXP";
        }

        public void SetAnimatorTrigger(string trigger)
        {
            CharacterAnimator.SetTrigger(trigger);
        }

        void SetName(string displayName, int level)
        {
            DisplayName = displayName;
            NameLabel.text = displayName;
            LevelLabel.text = level.ToString();
        }
    }
}
