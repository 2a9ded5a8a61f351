/*
 * Keeps a stack of indices into PopupList and shows one popup at a time. ShowPopup hides the
 * current top, shows the requested popup and moves its index to the top. MoveBackToPreviousPopup
 * removes the top and shows the entry beneath, but never removes the last entry. Popups add
 * themselves through PushToStack, and Update forwards Escape or the Jump button to the active
 * popup's back-key handler.
 */
using UnityEngine;
using System.Collections.Generic;
using IXTEVIO.Models;

namespace IXTEVIO.Managers
{
    public class DXPopupManager : MonoBehaviour
    {

        #region Properties

        /// <summary>
        /// The top of the stack, or null when the stack is empty or its top index lies past the end
        /// of PopupList.
        /// </summary>
        public DXPopup ActivePopup
        {
            get
            {
                if (_popupStack.Count == 0)
                {
                    return null;
                }

                int index = _popupStack[_popupStack.Count - 1];

                if (index >= PopupList.Length)
                {
                    return null;
                }

                return PopupList[index];
            }
        }

        #endregion

        //**********************//
        #region Methods

        public void ShowPopup(int index)
        {
            if (ActivePopup != null)
            {
                ActivePopup.Hide();
            }

            PopupList[index].Show();

            // Each index appears at most once, so showing a popup again moves it to the top: stack
            // [0,2,3] with ShowPopup(2) becomes [0,3,2].
            if (_popupStack.Contains(index))
            {
                _popupStack.Remove(index);
            }
            _popupStack.Add(index);
        }

        public DXPopup GetPopUp(int index)
        {
            return PopupList[index];
        }

        public void MoveBackToPreviousPopup()
        {
            if (ActivePopup)
            {
                // With one or no entries the back action does nothing, so the bottom popup stays
                // visible.
                if (_popupStack.Count <= 1)
                {
                    return;
                }

                ActivePopup.Hide();
                _popupStack.RemoveAt(_popupStack.Count - 1);
            }

            // Shows the new top again, since ShowPopup hid it when it was covered.
            if (ActivePopup)
            {
                ActivePopup.Show();
            }

        }

        /// <summary>
        /// Finds the popup's index by reference; a popup not in PopupList is ignored, and nothing
        /// is shown or hidden here.
        /// </summary>
        public void PushToStack(DXPopup popup)
        {
            for (int i = 0; i < PopupList.Length; i++)
            {
                DXPopup poppview = PopupList[i];
                if (poppview == popup)
                {
                    if (_popupStack.Contains(i))
                    {
                        _popupStack.Remove(i);
                    }
                    _popupStack.Add(i);
                    break;
                }
            }
        }

        /// <summary>
        /// By default keeps only the top index, so back navigation can no longer reach earlier
        /// popups; passing false empties the stack.
        /// </summary>
        public void ClearStack(bool exceptActivePopup = true)
        {
            if (!exceptActivePopup)
            {
                _popupStack.Clear();
            }
            else if(_popupStack.Count > 0)
            {
                int active = _popupStack[_popupStack.Count - 1];
                _popupStack.Clear();
                _popupStack.Add(active);
            }
        }

        #endregion

        #region Default Implementations

        //**********************//
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Jump"))
            {
                // IsShowing keeps the key from reaching a top-of-stack popup that was hidden
                // without being removed from the stack.
                if (ActivePopup && ActivePopup.IsShowing)
                {
                    ActivePopup.OnBackKeyPressed();
                }
            }
        }
        #endregion


        #region Members


        public DXPopup[] PopupList;

        private List<int> _popupStack = new List<int>();

        #endregion
        //**********************//
    }

}
