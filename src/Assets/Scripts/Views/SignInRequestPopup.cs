/*
 * Asks the user to sign in with Google Play Games, shows a loading screen while authenticating and
 * hands success to DXGameManager.
 */
using IXTEVIO.Models;
using IXTEVIO.Managers;
using IXTEVIO.Controllers;

using UnityEngine;

namespace IXTEVIO.Views
{
    public class SignInRequestPopup : DXPopup
    {
        bool _signing;
        public GameObject LoadingScreen;

        public SignInRequestPopup() : base()
        {
        }

        /// <summary>
        /// _signing ignores repeated taps until the callback runs. The popup hides itself right
        /// after starting authentication, and a failed attempt shows popup 0.
        /// </summary>
        public virtual void OnSignInButtonClicked()
        {
            if (_signing) return;

            _signing = true;
            LoadingScreen.SetActive(true);
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((success) =>
            {
                _signing = false;
                LoadingScreen.SetActive(false);

                if (success)
                {
                    DXGameManager.Instance.OnUserAuthenticated();
                }
                else
                {
					if (Manager) {
						Manager.ShowPopup (0);
                    }
                }
            });

            gameObject.SetActive(false);
        }

        public virtual void OnExitButtonClicked()
        {
            Application.Quit();
        }

        /// <summary>
        /// Overridden empty so the back key cannot close this popup.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            //do nothing/
        }
    }
}
