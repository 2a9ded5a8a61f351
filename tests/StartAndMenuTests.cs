/*
 * Tests startup through to the main menu. This covers the version check against the server, the
 * sign-in and gender popups, loading each player's own cloud save, the main menu buttons and the
 * rating prompt. The start scene is 0, and it stays there when an update is needed or the server
 * fails; scene 2 is home.
 */
using UnityEngine;
using Xunit;

namespace WrathOfFighters.Tests
{
    // Start, sign-in, the cloud save, the hero's gender, the main menu.
    public class StartAndMenuTests : GameTest
    {
        [Fact]
        public void UpToDateGameLoadsTheHomeScene()
        {
            // When the version matches, the home scene is loaded within a second.
            Run("wait 1");
            Assert.Equal(2, Application.loadedLevel);
        }

        [Fact]
        public void NewerVersionShowsThePopupWhoseButtonOpensTheStore()
        {
            // A newer server version keeps scene 0 and shows the update popup, whose button opens
            // the store page.
            Run("server version 2", "wait 1");
            Assert.Equal(0, Application.loadedLevel);
            Assert.Contains("popup NewVersionPopup", Show());
            Assert.Contains("url market://details?id=com.FenmeVia.WrathOfFighters", Run("click UpdateButton", "show"));
        }

        [Fact]
        public void AVersionAnswerThatIsNoNumberShowsNoInternet()
        {
            // An answer that is not a number is treated like having no connection.
            Run("server version <html>", "wait 1");
            Assert.Contains("popup NoInternetPopup", Show());
        }

        [Fact]
        public void ServerDownShowsNoInternetWhoseRetryQuits()
        {
            Run("server stop", "wait 1");
            Assert.Equal(0, Application.loadedLevel);
            Assert.Contains("popup NoInternetPopup", Show());
            // Here Retry quits instead of retrying.
            Assert.Contains("quit", Run("click RetryButton", "show"));
        }

        [Fact]
        public void SignInPopupSignsInAndExitQuits()
        {
            // A new player sees the sign-in popup, where Exit logs a quit, and signing in moves on
            // to the gender popup.
            Run("wait 2");
            Assert.Contains("popup SignInPopup", Show());
            Assert.Contains("quit", Run("click ExitButton", "show"));
            Run("signin Ann", "click SignInButton", "wait 1");
            string shown = Show();
            Assert.Contains("popup GenderPopup", shown);
            Assert.DoesNotContain("popup SignInPopup", shown);
        }

        [Fact]
        public void NewPlayerGetsTheDefaultsAndAReturningOneWhatWasSaved()
        {
            Menu("Ann", "FemaleButton");
            string shown = Show();
            Assert.Contains("MoneyLabel: 500", shown);
            Assert.Contains("LivesLabel: 5 (Full)", shown);
            // The chosen gender is written to the cloud save under ge once the name is confirmed.
            Assert.Contains("save saved-item", Run("click HeroButton", "click NameOkButton", "show"));
            Assert.Contains("\"ge\":0", CloudSaved());

            Restart();
            // A returning player skips the gender popup, and the hero popup shows the saved female
            // hero.
            Run("signin Ann", "wait 2");
            shown = Show();
            Assert.Contains("popup MainMenu", shown);
            Assert.DoesNotContain("popup GenderPopup", shown);
            Run("click HeroButton");
            Assert.True(GameObject.Find("FemaleHero"));
            Assert.False(GameObject.Find("MaleHero"));
        }

        [Fact]
        public void EachPlayerGetsOnlyTheirOwnCloudSave()
        {
            // Saves are kept per player. A second player starts at 500, and the first gets 350
            // back after signing in again.
            CloudSave("{\"mo\":350}");
            Menu();
            Run("click SettingsButton", "click LogOutButton", "wait 1");
            Menu("Bob");
            Assert.Contains("MoneyLabel: 500", Show());
            Run("click SettingsButton", "click LogOutButton", "wait 1");
            Menu();
            Assert.Contains("MoneyLabel: 350", Show());
        }

        [Fact]
        public void GenderFromTheSettingsHasABackButtonAndReturnsThere()
        {
            Menu();
            // Opened from settings, the gender popup has a back button and returns to settings
            // rather than the main menu.
            Run("click SettingsButton", "click SwitchHeroButton");
            Assert.True(GameObject.Find("BackButton"));
            Run("click FemaleButton");
            string shown = Show();
            Assert.Contains("popup SettingsPopup", shown);
            Assert.DoesNotContain("popup GenderPopup", shown);
            Run("press Escape", "click HeroButton");
            Assert.True(GameObject.Find("FemaleHero"));
        }

        [Fact]
        public void MainMenuButtonsOpenWhatTheyName()
        {
            Menu();
            // Each button must open its popup, and Escape must bring back the main menu. The
            // leaderboard opens the Facebook sign-in first.
            void Opens(string button, string popup)
            {
                Assert.Contains("popup " + popup, Run("click " + button, "show"));
                Run("press Escape");
                Assert.Contains("popup MainMenu", Show());
            }
            Opens("PlayButton", "GameModePopup");
            Opens("HeroButton", "HeroPopup");
            Opens("LeaderboardButton", "FBSignInPopup");
            Opens("RedeemButton", "RedeemPopup");
            Opens("SettingsButton", "SettingsPopup");
            Assert.Contains("achievements shown", Run("click AchievementsButton", "show"));
            // Escape on the main menu minimises the app through the plug-in.
            Assert.Contains("android com.belnerio.dxpushnotification.DXNotification.minimizeApp()", Run("press Escape", "show"));
        }

        [Fact]
        public void EveryTwentiethReturnToTheMenuAsksForARating()
        {
            Menu();
            // If each home load counts one, the first load takes the counter to 19 with no popup
            // and the second to 20, where the rate popup shows. Rating then stores rate as 1.
            PlayerPrefs.SetInt("ot", 18);
            Application.LoadLevel(2);
            Run("wait 2");
            Assert.DoesNotContain("popup RatePopup", Show());
            Application.LoadLevel(2);
            Run("wait 2");
            Assert.Contains("popup RatePopup", Show());
            Assert.Contains("url market://details?id=com.FenmeVia.WrathOfFighters", Run("click RateButton", "show"));
            Assert.Equal(1, PlayerPrefs.GetInt("rate", 0));
        }
    }
}
