/*
 * Facebook version of the sign-in popup. The sign-in button logs in with read permission, and if
 * the token lacks publish_actions it asks for it and posts the player's record to /me/scores.
 * _busy blocks repeated clicks while any of these asynchronous steps is pending. Every outcome
 * steps the popup stack back; every outcome except a failed read login then opens popup 6.
 */
using Facebook.Unity;
using System.Linq;
using UnityEngine;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
    public class FBSignInRequestPopup : SignInRequestPopup
    {
        /// <summary>
        /// True from the click until the last callback in the chain runs; nested steps set it again
        /// before starting the next request.
        /// </summary>
        private bool _busy = false;
        public override void OnSignInButtonClicked()
        {
            if (_busy)
            {
                return;
            }

            _busy = true;

            // Not logged in, don't touch Share, instead go to the normal facebook login process
            FB.LogInWithReadPermissions(new string[] { "user_friends" }, result =>
            {
                _busy = false;
                if (string.IsNullOrEmpty(result.Error))
                {
                    // Prefers the SDK's current token and falls back to the one in the login
                    // result.
                    AccessToken token = AccessToken.CurrentAccessToken;
                    if (token == null)
                    {
                        token = result.AccessToken;
                    }

                    // Publish permission is requested only when missing; a token that already has
                    // it goes straight to popup 6.
                    if (token != null && !token.Permissions.Contains("publish_actions"))
                    {
                        // if AccessToken's permission doesn't have publish_actions, ask for it
                        _busy = true;

                        FB.LogInWithPublishPermissions(new string[] { "publish_actions" }, r =>
                        {
                            _busy = false;
                            if (string.IsNullOrEmpty(r.Error))
                            {
                                _busy = true;

                                UserProgress currentSaved = UserProgress.CurrentSaved;

                                string winStr = currentSaved.Win.ToString();
                                // Left-pads wins to four digits, so 37 becomes "0037"; values
                                // already four digits or longer are unchanged.
                                for (int i = winStr.Length; i < 4; i++)
                                {
                                    winStr = "0" + winStr;
                                }

                                string loseStr = currentSaved.Lose.ToString();
                                for (int i = loseStr.Length; i < 4; i++)
                                {
                                    loseStr = "0" + loseStr;
                                }

                                WWWForm form = new WWWForm();
                                // The score packs both counts behind a leading 1: 37 wins and 5
                                // losses give "1" + "0037" + "0005", which is 100370005.
                                form.AddField("score", int.Parse("1" + winStr + loseStr));
                                FB.API("/me/scores", HttpMethod.POST, c =>
                                {
                                    // The post's result is not checked; popup 6 follows whether or
                                    // not the score was accepted.
                                    _busy = false;

                                    ShowNextPopup();

                                }, form);

                            }
                            // _busy is still false here only when the publish login failed, so
                            // that path moves on at once while the success path waits for the
                            // score post.
                            if (!_busy)
                            {
                                ShowNextPopup();
                            }

                            // always update the latest AccessToken
                            AccessToken.CurrentAccessToken = r.AccessToken;
                        });
                    }
                    else if (Manager)
                    {
                        Manager.MoveBackToPreviousPopup();
                        Manager.ShowPopup(6);

                        AccessToken.CurrentAccessToken = token;
                    }
                }
                else if (Manager)
                {
                    Manager.MoveBackToPreviousPopup();
                }
            });
        }

        private void ShowNextPopup()
        {
            if (Manager)
            {
                Manager.MoveBackToPreviousPopup();
                Manager.ShowPopup(6);

            }
        }

        /// <summary>
        /// Exit behaves the same as the back key.
        /// </summary>
        public override void OnExitButtonClicked()
        {
            OnBackKeyPressed();
        }

        public override void OnBackKeyPressed()
        {
            if (Manager)
            {
                Manager.MoveBackToPreviousPopup();
            }
        }
    }
}
