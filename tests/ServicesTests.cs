/*
 * Drives the whole game through a scripted command runner: Run takes commands such as click, wait,
 * pause, server clock, fb, ad and call, and returns the logged output. Tests then read the shown
 * text, saved values and scene objects. They cover lives regained on the server's clock and the
 * notification scheduled on pause, the settings popup, and Facebook login, leaderboard and
 * friends. They also cover lost connectivity in the menu and in a match, rewarded ads, the Android
 * notification plug-in, dialogs, the loading indicator, and Escape through the popup stack. Lives
 * are saved as li and the regeneration time as llt.
 */
using System.Linq;
using IXTEVIO.Views;
using UnityEngine;
using Xunit;

namespace WrathOfFighters.Tests
{
    // Lives, settings, Facebook, connectivity, ads, the Android plug-in, dialogs; and the lives arithmetic.
    public class ServicesTests : GameTest
    {
        /// <summary>
        /// Prefix of every logged call to the Android notification plug-in, so the asserts match
        /// whole calls.
        /// </summary>
        const string Lib = "android com.belnerio.dxpushnotification.DXNotification.";

        [Fact]
        public void LivesComeBackOnTheServersClockAndPauseSchedulesTheNotification()
        {
            // CloudSave seeds the player's cloud save before Menu brings the game to the main
            // menu.
            CloudSave("{\"li\":3}");
            Menu();
            Assert.Contains("LivesLabel: 3(+1 in 00:0", Run("wait 2", "show"));
            // Pausing is expected to log a stop of the scheduled notification and a new schedule
            // call. Only the start of that call is matched.
            string paused = Run("pause", "show", "resume");
            Assert.Contains(Lib + "stopScheduleNotification()", paused);
            Assert.Contains(Lib + "scheduleNotification(Wake up Fighter!, It's time to seek for more battles, AHHHHHHHHHHHHH!!!, 1", paused);
            // Moving the server clock 12 seconds ahead is what grants the life, so lives follow
            // server time. The new count is saved as li.
            Run("server clock +12", "wait 11");
            Assert.Contains("LivesLabel: 4(+1 in 00:", Show());
            Assert.Equal("4", Saved("li"));
        }

        [Fact]
        public void WithoutLivesTheGameModesShowTheCountdown()
        {
            // With no lives, choosing a game mode opens the not-enough-power popup with its own
            // countdown instead of the lobby.
            CloudSave("{\"li\":0}");
            Menu();
            string shown = Run("click PlayButton", "click 1v1Button", "wait 2", "show");
            Assert.Contains("popup NotEnoughPowerPopup", shown);
            Assert.Contains("PowerLivesLabel: 0(+1 in 00:0", shown);
            Assert.DoesNotContain("popup LobbyPopup", shown);
        }

        [Fact]
        public void ARegainedLifeKeepsThePartOfTheNextCountdownAlreadyRun()
        {
            CloudSave("{\"li\":3,\"llt\":" + (long)(ServerNow() - 15) + "}");
            Menu();
            Assert.Contains("LivesLabel: 4(+1 in 00:0", Run("wait 1", "show"));
            // llt moves forward by one regeneration period rather than resetting to now. Here it
            // goes from 15 seconds ago to between 7 and 4 seconds ago, so the time already run
            // toward the next life is kept.
            Assert.InRange(double.Parse(Saved("llt")), ServerNow() - 7, ServerNow() - 4);
        }

        [Fact]
        public void LivesRegainedAtOnceStopAtFive()
        {
            // One hundred seconds covers more lives than the cap. Lives stop at 5, the label reads
            // Full, and llt is saved as -1, meaning no countdown.
            CloudSave("{\"li\":1,\"llt\":" + (long)(ServerNow() - 100) + "}");
            Menu();
            Assert.Contains("LivesLabel: 5 (Full)", Run("wait 1", "show"));
            Assert.Equal("5", Saved("li"));
            Assert.Equal("-1", Saved("llt"));
        }

        [Fact]
        public void SettingsSwitchSoundAndMusicOpenThePagesAndLogOut()
        {
            Menu();
            // Sound and music toggles are stored in PlayerPrefs, and the menu's audio source
            // volume drops to 0. The check after Restart shows the setting survives a restart.
            string shown = Run("click SettingsButton", "click SoundButton", "click MusicButton", "show");
            Assert.Contains("SoundOff: Sound: off", shown);
            Assert.Contains("MusicOff: Music: off", shown);
            Assert.Equal(0f, PlayerPrefs.GetFloat("sfx", 1));
            Assert.Equal(0f, Find<AudioSource>("HomeScreenMenu").volume);
            // The Facebook button is expected to log both a page link and a web address within the
            // 1.5 second wait.
            shown = Run("pause", "resume", "click FacebookButton", "wait 1.5", "show");
            Assert.Contains("url fb://page/000000000000000", shown);
            Assert.Contains("url https://m.facebook.com/ExampleGameStudio", shown);
            Assert.Contains("popup AboutPopup", Run("click AboutButton", "show", "press Escape"));
            // Logging out ends the Facebook session and goes back to the sign-in popup.
            Assert.Contains("popup SignInPopup", Run("fb user u1 Ann", "click LogOutButton", "show"));
            Assert.False(Facebook.Unity.FB.IsLoggedIn);

            Restart();
            Menu();
            Assert.Contains("SoundOff: Sound: off", Run("click SettingsButton", "show"));
        }

        [Fact]
        public void FacebookLoginPostsTheScoreAndTheBoardsRankWins()
        {
            Menu();
            // The fb commands create the logged-in user and two friends with scores. The board is
            // expected to rank them by wins, with the user, who has none, last.
            Run("fb user u1 Ann Smith", "fb friend f1 Bob Jones 100030002", "fb friend f2 Cy 100010000");
            string shown = Run("click LeaderboardButton", "click SignInButton", "wait 1", "show");
            Assert.Contains("popup LeaderboardPopup", shown);
            Assert.Contains("Rank: 1\nName: Bob Jones\nWins: 3\nLosses: 2", shown);
            Assert.Contains("Rank: 2\nName: Cy\nWins: 1\nLosses: 0", shown);
            Assert.Contains("Rank: 3\nName: Ann Smith\nWins: 0", shown);
            // Login is expected to request exactly the friends and publish permissions, in that
            // order.
            Assert.Equal(new[] { "user_friends", "publish_actions" }, Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.ToArray());
            // The top row's medal uses the first badge sprite.
            Assert.Equal("bagde1", GameObject.Find("ScoreGrid").GetComponentsInChildren<UISprite>().First(s => s.name == "Medal").spriteName);
            // Opening the friends board and inviting sends a Facebook request, and the invite
            // button on the leaderboard logs an app invite.
            shown = Run("click FriendsButton", "wait 1", "click FriendsInviteButton", "show");
            Assert.Contains("popup FriendsBoard", shown);
            Assert.Contains("fb request Come and Face me bro!!", shown);
            Assert.Contains("fb invite https://fb.me/APP_LINK_ID", Run("click CloseButton", "click InviteButton", "show"));
        }

        [Fact]
        public void TheFriendsBoardWithoutFriendsStopsLoading()
        {
            Menu();
            Run("fb user u1 Ann Smith", "click LeaderboardButton", "click SignInButton", "wait 1");
            // With no friends the board must still hide its loading label.
            Assert.DoesNotContain("LoadingLabel", Run("click FriendsButton", "wait 1", "show"));
        }

        [Fact]
        public void LostConnectionShowsTheIconAndPopupAndRetryHidesThemOrLeavesTheMatch()
        {
            Menu();
            // Calling OnConnectivityChanged with False simulates losing the connection. Retry with
            // the connection back hides the popup and the icon.
            string shown = Run("call ConnectivityManager OnConnectivityChanged False", "show");
            Assert.Contains("popup NoInternetPopup", shown);
            Assert.True(GameObject.Find("WifiIcon"));
            shown = Run("click RetryButton", "wait 0.5", "show");
            Assert.DoesNotContain("popup NoInternetPopup", shown);
            Assert.Contains("popup MainMenu", shown);
            Assert.False(GameObject.Find("WifiIcon"));

            // in a match the touch pad hides, and retrying leaves the room for the main menu
            Match();
            shown = Run("call ConnectivityManager OnConnectivityChanged False", "show");
            Assert.Contains("popup NoInternetPopup", shown);
            Assert.True(GameObject.Find("WifiIcon"));
            // In a match the touch input object is removed, and Retry loads scene 2, the home
            // scene.
            Assert.False(GameObject.Find("GameInput"));
            Run("click RetryButton", "wait 2");
            Assert.Equal(2, Application.loadedLevel);
            Assert.Contains("popup MainMenu", Show());
        }

        [Fact]
        public void MenuAdWatchedAddsALifeOnResume()
        {
            CloudSave("{\"li\":4}");
            Menu();
            // The ads button stays hidden until an ad is available. A skipped ad adds no life,
            // while a watched one adds a life on resume, shows the reward popup and hides the
            // button again.
            Assert.False(GameObject.Find("AdsButton"));
            Run("ad reward 1", "wait 0.1");
            Assert.True(GameObject.Find("AdsButton"));
            Run("ad skip 1", "click AdsButton", "pause", "resume");
            Assert.Equal("4", Saved("li"));
            string shown = Run("ad reward 1", "click AdsButton", "pause", "resume", "show");
            Assert.Contains("popup RewardPopup", shown);
            Assert.Equal("5", Saved("li"));
            Assert.False(GameObject.Find("AdsButton"));
        }

        [Fact]
        public void AndroidPluginCallsReachTheDevice()
        {
            // At start the plug-in is initialised with the current activity and any shown
            // notification is stopped. Each DXJavaLib helper then logs one plug-in call with its
            // arguments.
            string shown = Run("wait 1", "show");
            Assert.Contains(Lib + "getInstance.init(com.unity3d.player.UnityPlayer.currentActivity, 0)", shown);
            Assert.Contains(Lib + "stopNotification()", shown);
            DXJavaLib.ShowToast("hi");
            DXJavaLib.ShowNotification();
            DXJavaLib.ShowAlertDialog("msg", "title", "ok");
            shown = Show();
            Assert.Contains(Lib + "showToast(hi)", shown);
            Assert.Contains(Lib + "showNotification(Quick Notification, Hey this is just a tesing quick notification, Somebody beat your scores!)", shown);
            Assert.Contains(Lib + "showAlertDialog(msg, title, ok)", shown);
        }

        [Fact]
        public void DialogsCallBackTheAnswerAndTheLoadingIndicatorMoves()
        {
            Menu();
            var dialog = DXAlertDialog.GetInstance();
            bool? answer = null;
            // The callback receives false when No is clicked.
            dialog.SetYesNoButton("Sure", "Nope", yes => answer = yes);
            Assert.Contains("NoLabel: Nope", Show());
            Run("click NoButton");
            Assert.Equal(false, answer);
            bool ok = false;
            // An Ok callback may set up the next Ok button from inside itself, so two clicks run
            // both callbacks in turn. An Ok-only dialog hides the Yes button.
            dialog.SetOkButton("Fine", () => dialog.SetOkButton("Next", () => ok = true));
            Assert.False(GameObject.Find("YesButton"));
            Run("click OkButton", "click OkButton");
            Assert.True(ok);

            // The first flag places the indicator at (-1, 1, 0) and the third at the origin. Hide
            // removes the loading label.
            LoadingIndicator.Show(true, false, false);
            Assert.Equal(new Vector3(-1, 1, 0), LoadingIndicator.Instance.transform.position);
            LoadingIndicator.Show(false, false, true);
            Assert.Equal(Vector3.zero, LoadingIndicator.Instance.transform.position);
            LoadingIndicator.Hide();
            Assert.DoesNotContain("LoadingLabel", Show());
        }

        [Fact]
        public void BackStepsThroughThePopupStack()
        {
            Menu();
            // Escape from About returns to settings, and a second Escape returns to the main menu
            // and removes settings.
            Run("click SettingsButton", "click AboutButton", "press Escape");
            Assert.Contains("popup SettingsPopup", Show());
            Run("press Escape");
            string shown = Show();
            Assert.Contains("popup MainMenu", shown);
            Assert.DoesNotContain("popup SettingsPopup", shown);
        }
    }
}
