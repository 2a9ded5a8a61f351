/*
 * Lets the user pick a male or female hero, saves the choice on UserProgress.CurrentSaved and
 * closes the popup in one of two ways, depending on whether settings opened it.
 */
using IXTEVIO.Models;
using IXTEVIO.Enums;
using IXTEVIO.Controllers;
using UnityEngine;

namespace IXTEVIO.Views
{
    public class SelectGenderPopup : DXPopup
    {
        public GameObject BackButton;

        public SelectGenderPopup() : base()
        {
        }

        public bool ShowedFromSetting { get; set; }

        public void OnMaleButtonClicked()
        {
            UserProgress.CurrentSaved.Gender = UserGender.Male;
            ClosePopup();
        }

        public void OnFemaleButtonClicked()
        {
            UserProgress.CurrentSaved.Gender = UserGender.Female;
            ClosePopup();
        }

        /// <summary>
        /// BackButton is active only when settings opened the popup (see Show), and then it just
        /// returns to the previous popup. Otherwise it also clears the stack and shows popup index
        /// 3.
        /// </summary>
        void ClosePopup()
        {
            if(BackButton.activeSelf)
            {
                Manager.MoveBackToPreviousPopup();
            }
            else
            {
                Manager.MoveBackToPreviousPopup();
                Manager.ClearStack(true);
                Manager.ShowPopup(3);
            }
        }

        /// <summary>
        /// Always passes false, so this popup is never pushed on the stack. ShowedFromSetting is
        /// consumed once and reset, so the next show without it hides the back button.
        /// </summary>
        public override void Show(bool addToStack)
        {
            base.Show(false);
            BackButton.SetActive(ShowedFromSetting);
            ShowedFromSetting = false;
        }

        /// <summary>
        /// The back key does nothing while the back button is hidden, that is, whenever settings
        /// did not open the popup.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            if(BackButton.activeInHierarchy)
                base.OnBackKeyPressed();
        }
    }
}
