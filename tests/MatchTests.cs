using System.Globalization;
using IXTEVIO.Controllers;
using IXTEVIO.Models;
using IXTEVIO.Views;
using UnityEngine;
using Xunit;

namespace WrathOfFighters.Tests
{
    // The lobby, the match, the level's objects, game over, camera and effects, touch input.
    public class MatchTests : GameTest
    {
        static FighterController Fighter(string name) => Find<FighterController>(name);

        static string F(float v) => v.ToString(CultureInfo.InvariantCulture);

        // Bob, the opponent, says where he stands (and faces), as his game would.
        static void BobAt(float x, float y, int facing = -1) => Run("peer say p1 1,36," + F(x) + "," + F(y) + "," + facing, "wait 1");

        // Stands the fighter on the ground at x, at rest.
        static void Place(string fighter, float x)
        {
            Fighter(fighter).transform.position = new Vector3(x, 1, 0);
            Fighter(fighter).GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }

        [Fact]
        public void LobbyShowsTheOpponentTakesVotesAndLoadsTheVotedArena()
        {
            Menu();
            Run("click PlayButton", "click 1v1Button", "wait 2", "peer join p1 Bob", "room connect", "wait 4.5");
            string sent = Run("sent");
            Assert.Contains("state {\"n\":\"Ann\",\"g\":1,", sent);
            Assert.Contains("\"id\":-2}", sent);
            string shown = Run("peer say p1 " + InitState("Bob"), "show");
            Assert.Contains("Name: Bob\nLevel: 3", shown);
            Assert.Contains("Name: Ann\nLevel: 1", shown);
            Assert.Contains("state {\"id\":-3,\"m\":2}", Run("call VotePanel Vote 2", "sent"));
            shown = Run("peer say p1 {\"id\":-3,\"m\":1}", "show");
            Assert.Contains("Map2Votes: 1", shown);
            Assert.Contains("Map3Votes: 1", shown);
            Run("wait 9");
            Assert.Equal(4, Application.loadedLevel);
        }

        [Fact]
        public void TheLobbyAsksForTheModesOpponentsAndBackLeavesTheRoom()
        {
            Menu();
            Assert.Contains("quick game 2-3 opponents, variant 3", Run("click PlayButton", "click 1v3Button", "wait 1", "show"));
            string shown = Run("wait 1", "press Escape", "show");
            Assert.Contains("popup GameModePopup", shown);
            Assert.DoesNotContain("popup LobbyPopup", shown);
        }

        [Fact]
        public void MovesAreSentAndTheOpponentsMessagesDriveHisFighter()
        {
            Assert.Contains("state {\"id\":-4,\"t\":", Match());
            Assert.True(GameObject.Find("GameInput") && GameObject.Find("LeaveButton"));
            Assert.True(Fighter("Ann").IsControllable);
            Assert.False(Fighter("Bob").IsControllable);
            string sent = Run("axis Horizontal 1", "wait 0.3", "axis Horizontal 0", "press Jump", "wait 0.3", "press Action", "wait 0.2", "sent");
            Assert.Contains("speed=1", sent);
            Assert.Contains("facing=1", sent);
            Assert.Contains("rpc=Jump()", sent);
            Assert.Contains("combo=1", sent);
            Assert.True(Fighter("Ann").transform.position.y > 2);

            // it comes down on the ground, and jumps again
            Run("wait 2");
            Assert.Equal(1, Fighter("Ann").transform.position.y, 3);
            Assert.True(Fighter("Ann").IsGrounded);
            Assert.Contains("rpc=Jump()", Run("sent", "press Jump", "wait 0.1", "sent"));
            Assert.True(Fighter("Ann").TempDisableGroundedCheck); // for 0.2 s after each take-off

            Run("peer say p1 2,49,1,1,1", "wait 0.2");
            var bob = Fighter("Bob");
            Assert.Equal(1, bob.GetComponent<Animator>().GetInteger("Speed"));
            Assert.Equal(1, bob.FacingDir);
            Run("peer say p1 3,256,B");
            Assert.True(bob.Flying);
            // only the known RPCs run, with their arguments; a repeated init state is kept
            Run("peer say p1 3,256,P", "peer say p1 3,256,Die", "peer say p1 " + InitState("Bob"), "wait 0.2");
            Assert.False(bob.Dead);
            BobAt(-3, 1);
            Assert.InRange(bob.transform.position.x, -3.1f, -2.9f);
        }

        [Fact]
        public void AnOpponentsPunchHurtsMeAndTheHitIsSent()
        {
            Match();
            var me = Fighter("Ann");
            BobAt(me.transform.position.x + 1, me.transform.position.y);
            Run("sent", "peer say p1 2,128,1", "call Bob OnPunchDamageCheck", "wait 0.2");
            Assert.Equal(296, me.HP);
            Assert.Equal(1, me.HitReceived);
            string sent = Run("sent");
            Assert.Contains("rpc=GND()", sent);
            Assert.Contains("hp=296", sent);
        }

        [Fact]
        public void LeavingEarlyCostsALifeAndALoss()
        {
            Match();
            string shown = Run("click LeaveButton", "show");
            Assert.Contains("Message: Leave the match?", shown);
            Run("click LeaveYesButton", "wait 2");
            Assert.Equal(2, Application.loadedLevel);
            Assert.Equal("4", Saved("li"));
            Assert.Equal("1", Saved("lo"));
            Assert.Contains("LivesLabel: 4", Show());
        }

        [Fact]
        public void ADisconnectedOpponentDropsOutAndTheLastStandingWins()
        {
            Match();
            Run("peer leave p1", "wait 4");
            Assert.False(GameObject.Find("Bob"));
            Assert.Contains("TitleLabel: YOU WIN!", Show());
        }

        [Fact]
        public void WinningPaysMoneyAndExperienceAndLevelsUp()
        {
            CloudSave("{\"xp\":90}");
            Match();
            Run("peer say p1 3,64,0", "wait 10");
            var shown = Show();
            Assert.Contains("TitleLabel: YOU WIN!", shown);
            Assert.Contains("TotalMoneyLabel: 540", shown);
            Assert.Contains("LivesLabel: 5", shown);
            Assert.Contains("CountDownLabel: Rematch in", shown);
            Assert.Equal("540", Saved("mo"));
            Assert.Equal("1", Saved("wi"));
            Assert.Equal("2", Saved("lvl"));
            Assert.Equal("0", Saved("xp"));
        }

        [Fact]
        public void AfterTheCountdownTheRematchRestoresBothFighters()
        {
            Match();
            Run("peer say p1 3,64,0", "wait 28");
            Assert.False(GameObject.Find("GameOverScreen"));
            Assert.Equal(300, Fighter("Bob").HP);
            Assert.False(Fighter("Bob").Dead);
            Assert.Equal(300, Fighter("Ann").HP);
            Assert.True(GameObject.Find("GameInput"));
        }

        [Fact]
        public void LosingTheLastLifeForbidsTheRematch()
        {
            CloudSave("{\"li\":1}");
            Match();
            for (int i = 0; i < 10; i++) Run("call ElectricityStream OnTriggerEnter2D Ann");
            Assert.Contains("CountDownLabel: You've ran out of lives. Can not rematch!", Run("wait 9", "show"));
            Assert.Equal("0", Saved("li"));
        }

        [Fact]
        public void LosingCostsALifeAndFastChatGoesBothWays()
        {
            Match();
            for (int i = 0; i < 10; i++) Run("call ElectricityStream OnTriggerEnter2D Ann");
            Assert.True(Fighter("Ann").Dead);
            Run("wait 8");
            var shown = Show();
            Assert.Contains("TitleLabel: YOU LOSE!", shown);
            Assert.DoesNotContain("achievement", shown);
            Assert.Equal(Fighter("Bob").transform.position.x, GameObject.Find("Main Camera").transform.position.x, 1);
            Assert.Contains("LivesLabel: 4", shown);
            Assert.Equal("1", Saved("lo"));
            Assert.Equal("530", Saved("mo"));

            Assert.Contains("Message: Good game!", Run("peer say p1 -20,0", "show"));
            // the first message has the focus; down moves it to the second, centres the list on it, and Return sends it
            Run("sent", "click ChatButton", "wait 0.1", "press DownArrow", "wait 0.1");
            Assert.True(Find<FocusableUI>("1").focusSprite.enabled);
            Assert.False(Find<FocusableUI>("0").focusSprite.enabled);
            Assert.Equal(GameObject.Find("ChatPanel").transform.position.y + 60, GameObject.Find("0").transform.position.y, 1);
            Assert.Contains("msg -19 DEFAULT", Run("press Return", "sent"));
            Assert.Contains("Message: Well played!", Show());
        }

        [Fact]
        public void GameOverAdPaysTheRewardMoney()
        {
            Match();
            Run("ad reward 50", "peer say p1 3,64,0", "wait 8");
            Assert.True(GameObject.Find("AdsButton"));
            string shown = Run("click AdsButton", "wait 3", "show");
            Assert.Contains("ad reward vz-reward +50", shown);
            Assert.Equal("590", Saved("mo"));
        }

        [Fact]
        public void ASkippedGameOverAdPaysNothing()
        {
            Match();
            Run("ad skip 50", "peer say p1 3,64,0", "wait 8");
            string shown = Run("click AdsButton", "wait 3", "show");
            Assert.Contains("ad skipped vz-reward +50", shown);
            Assert.DoesNotContain("popup RewardPopup", shown);
            Assert.Equal("540", Saved("mo"));
        }

        [Fact]
        public void ALandmineExplodesOnceAndHurtsOnceInItsRadius()
        {
            Match();
            var me = Fighter("Ann");
            Place("Ann", -4);
            Run("sent", "call Landmine OnTriggerEnter2D Ann");
            Assert.True(me.Flying);
            Assert.False(Find<Collider2D>("Landmine").enabled);
            Assert.Contains("rpc=D(Landmine)", Run("wait 0.2", "sent"));
            Assert.Equal(250, me.HP);
        }

        [Fact]
        public void AStreamShocksAJumperPushesUpAStairPullsDown()
        {
            Match();
            var me = Fighter("Ann");
            var body = me.GetComponent<Rigidbody2D>();
            Place("Ann", 18);
            Run("sent", "call ElectricityStream OnTriggerEnter2D Ann");
            Assert.Equal(270, me.HP);
            Assert.Equal(IXTEVIO.Enums.NegativeBuffs.Shock, me.GetNegativeBuff());
            Assert.True(me.BodyCollider.enabled);
            Assert.Contains("buff=Shock", Run("wait 0.2", "sent"));

            Run("wait 4");
            Place("Ann", 10);
            Run("call Jumper OnTriggerEnter2D Ann");
            Assert.True(body.velocity.y > 0);
            Run("wait 3");
            Place("Ann", -10);
            Run("wait 0.5");
            // just above the ground, so that the pull is not stopped by landing in the same frame
            me.transform.position = new Vector3(-10, 1.15f, 0);
            Run("call Stair OnTriggerEnter2D Ann");
            Assert.InRange(body.velocity.y, -5.7f, -5.6f);
        }

        [Fact]
        public void APickedUpBombIsCarriedThrownAndExplodes()
        {
            Match();
            var me = Fighter("Ann");
            Place("Ann", -2);
            Run("wait 0.5", "sent", "press Action");
            Assert.Contains("rpc=P(Bomb)", Run("sent"));
            Run("call Ann OnPickItem");
            var bomb = Find<IXTEVIO.Views.Bomb>("Bomb");
            Assert.Same(bomb, me.HoldingWeapon);
            Assert.Same(me.HeavyObjectPlacement, bomb.transform.parent);
            Run("wait 0.5", "press Action", "call Ann OnThrowHeavyObject");
            Assert.Null(me.HoldingWeapon);
            Assert.True(bomb.GetComponent<Rigidbody2D>().velocity.y > 0);
            Run("call Bomb OnCollisionEnter2D null");
            Assert.Equal(260, me.HP);
            Assert.False(bomb.GetComponent<Renderer>().enabled);
        }

        [Fact]
        public void CameraFollowsWithinBoundsCullsAndArrowsPointOffScreen()
        {
            Match();
            var cam = GameObject.Find("Main Camera").transform;
            Place("Ann", -10);
            BobAt(20, 1);
            Run("wait 0.5");
            Assert.Equal(-10, cam.position.x, 1);
            Assert.False(Find<Renderer>("Jumper").enabled);
            Assert.True(Find<Renderer>("Stair").enabled);
            Assert.True(Fighter("Bob").ArrowPointer.GetComponent<Renderer>().enabled);
            Assert.Contains("Name: Bob", Show());

            Place("Ann", 20);
            BobAt(18, 1);
            Run("wait 0.5");
            Assert.Equal(12, cam.position.x, 1);
            Assert.True(Find<Renderer>("Jumper").enabled);
            Assert.False(Fighter("Bob").ArrowPointer.GetComponent<Renderer>().enabled);

            Run("call \"Main Camera\" SlowMotionFocus Bob true");
            Assert.Equal(0.1f, Time.timeScale);
            Run("wait 3");
            Assert.Equal(1f, Time.timeScale);
            Assert.NotNull(FXManager.Instance.GetFXByAlias("Blood"));
        }

        [Fact]
        public void TouchesOnThePadDriveTheFighter()
        {
            Match();
            var me = Fighter("Ann");
            Run("touch 153.6 144 Began", "touch 253.6 144 Moved", "touch 253.6 144 Stationary");
            Assert.Equal(1, me.FacingDir);
            Run("sent", "touch 1152 144 Began");
            Assert.Contains("combo=1", Run("wait 0.1", "sent"));
            Run("touch 1200 670 Began");
            Assert.True(GameObject.Find("LeavePopup"));
        }
    }
}
