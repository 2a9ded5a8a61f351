using IXTEVIO.Models;
using IXTEVIO.Views;
using UnityEngine;
using Xunit;

namespace WrathOfFighters.Tests
{
    // A fighter's rules (HeroControllerBase) on a bare engine: damage and combos.
    public class HeroRulesTests : EngineTest
    {
        // A fighter with what the base class reads: a body and a lying collider, a ground checker and an opponent detector.
        class Hero : HeroControllerBase
        {
            public void HitBy(HeroControllerBase other) => ReceiveDamage(other);
            public bool Attacks() => Attack();
        }

        public HeroRulesTests()
        {
            var ground = new GameObject("Ground") { layer = 9 };
            ground.transform.position = new Vector3(0, -1, 0);
            ground.AddComponent<BoxCollider2D>().size = new Vector2(100, 2);
        }

        static Hero Make(string id, float x, bool local = true, float y = 1)
        {
            var go = new GameObject(id) { layer = 8 };
            go.transform.position = new Vector3(x, y, 0);
            go.AddComponent<Rigidbody2D>().gravityScale = 0;
            var body = go.AddComponent<BoxCollider2D>();
            body.size = new Vector2(1, 2);
            var lying = go.AddComponent<BoxCollider2D>();
            lying.size = new Vector2(2, 0.6f);
            lying.offset = new Vector2(0, -0.7f);
            go.AddComponent<Animator>();
            var h = go.AddComponent<Hero>();
            h.PID = id;
            h.IsControllable = local;
            h.Colliders = new Collider2D[] { body, lying };
            h.GroundChecker = Child("GroundChecker", go, 0, -1).transform;
            h.OtherPlayerDetector = Child("OtherPlayerDetector", go, -1, 0).AddComponent<AbstractDamageDetector>();
            h.OtherPlayerDetector.BoxSize = new Vector2(1, 1.8f);
            h.InteruptableAudio = h.UnInteruptableAudio = h.DieClipAudioSource = go.AddComponent<AudioSource>();
            return h;
        }

        static GameObject Child(string name, GameObject parent, float x, float y)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        static Hero Attacker(byte combo, float x = 3)
        {
            var a = Make("p1", x, false);
            Engine.Step(1 / 60f);
            a.Combo = combo;
            return a;
        }

        static Hero Me()
        {
            var me = Make("p0", 0);
            Engine.Wait(0.5f);
            return me;
        }

        #region Damage

        [Fact]
        public void AGroundedHitTakesFourAndTheFourthMakesDizzy()
        {
            var me = Me();
            var bob = Attacker(1);
            me.HitBy(bob);
            Assert.Equal(296, me.HP);
            Assert.Equal(1, me.HitReceived);
            Assert.Equal("p1", me.LastDamageDealer);
            Assert.True(me.GetComponent<Animator>().GetTrigger("Hurt"));
            Assert.False(me.Flying);
            Engine.Wait(1.1f);
            Assert.Equal(0, me.HitReceived);
            for (int i = 0; i < 4; i++) me.HitBy(bob);
            Assert.True(me.Dizzy);
            Assert.Equal(0, me.HitReceived);
            Assert.Equal(280, me.HP);
        }

        [Fact]
        public void ADizzyHeroIsKickedIntoARunByCombo6AndBlownAwayByOtherHits()
        {
            var me = Me();
            var bob = Attacker(1);
            for (int i = 0; i < 4; i++) me.HitBy(bob);
            bob.Combo = 6;
            me.HitBy(bob);
            Assert.True(me.DizzyRun);
            Assert.Equal(281, me.HP);
            bob.Combo = 2;
            me.HitBy(bob);
            Assert.True(me.Flying);
            Assert.False(me.Dizzy || me.DizzyRun);
            Assert.Equal(275, me.HP);
            Assert.Equal(new Vector2(-20, 15), me.GetComponent<Rigidbody2D>().velocity);
        }

        [Fact]
        public void HeavyCombosBlowAwayAndAFlyingHeroTakesThree()
        {
            var me = Me();
            var bob = Attacker(4);
            bob.FacingDir = 1;
            me.HitBy(bob);
            Assert.True(me.Flying);
            Assert.Equal(294, me.HP);
            Assert.Equal(20, me.GetComponent<Rigidbody2D>().velocity.x);
            me.HitBy(bob);
            Assert.Equal(291, me.HP);
            Assert.Equal(0, me.HitReceived);
        }

        [Fact]
        public void ThrownWeaponsAndDangerObjectsBlowAwayByTheirDamage()
        {
            var me = Me();
            var crate = new GameObject("Crate");
            crate.AddComponent<Rigidbody2D>();
            crate.AddComponent<BoxCollider2D>();
            var heavy = crate.AddComponent<HeavyObject>();
            heavy.Damage = 20;
            var trap = new GameObject("Trap");
            trap.transform.position = new Vector3(-1, 1, 0);
            trap.AddComponent<BoxCollider2D>().isTrigger = true;
            var danger = trap.AddComponent<TriggerDamageObjects>();
            danger.Damage = 30;
            Engine.Step(1 / 60f);

            me.ReceiveDamage(heavy);
            Assert.Equal(280, me.HP);
            Assert.True(me.Flying);
            Engine.Wait(0.5f);
            me.ReceiveDamage(danger);
            Assert.Equal(250, me.HP);
            Assert.Equal(new Vector2(20, 15), me.GetComponent<Rigidbody2D>().velocity);
        }

        [Fact]
        public void TheDeadAndRemoteHeroesTakeNoDamageHere()
        {
            var me = Me();
            var bob = Attacker(1);
            me.HP = 0;
            me.HitBy(bob);
            Assert.Equal(0, me.HP);
            Assert.False(me.Flying);
            var cy = Attacker(1, -3);
            bob.HitBy(cy);
            Assert.Equal(300, bob.HP);
            Assert.Equal("p1", bob.LastDamageDealer);
        }

        #endregion

        #region Combos

        [Fact]
        public void GroundedAttacksChainOneToThreeThenFourOrFiveThenBackToOne()
        {
            var me = Me();
            Assert.True(me.IsGrounded);
            Assert.True(me.Attacks());
            Assert.Equal(1, me.Combo);
            Assert.False(me.Attacks());
            Engine.Wait(0.25f);
            me.Attacks();
            Assert.Equal(2, me.Combo);
            Engine.Wait(0.25f);
            me.Attacks();
            Assert.Equal(3, me.Combo);
            Engine.Wait(0.25f);
            me.Attacks();
            Assert.InRange(me.Combo, (byte)4, (byte)5);
            Engine.Wait(0.45f);
            me.Attacks();
            Assert.Equal(1, me.Combo);
            Engine.Wait(1.1f);
            Assert.Equal(0, me.Combo);
        }

        [Fact]
        public void AirborneRunningAndLiftingAttacksHaveTheirOwnCombos()
        {
            var flyer = Make("p2", 10, true, 5);
            var me = Me();
            Assert.False(flyer.IsGrounded);
            flyer.Attacks();
            Assert.Equal(16, flyer.Combo);
            flyer.Speed = 1;
            flyer.Attacks();
            Assert.Equal(15, flyer.Combo);

            me.Speed = 1;
            Engine.Wait(0.6f);
            me.Attacks();
            Assert.Equal(8, me.Combo);
            Assert.True(me.RunningAttack);

            Engine.Wait(1.5f);
            me.Speed = 0;
            me.HoldingWeapon = new GameObject("Rock").AddComponent<HeavyObject>();
            Engine.Step(1 / 60f);
            me.Attacks();
            Assert.Equal(19, me.Combo);
        }

        [Fact]
        public void ALyingOrDizzyOpponentCloseByGetsAFinisher()
        {
            var me = Me();
            var bob = Attacker(0, -1);
            bob.GetComponent<Animator>().Play("Lying");
            Engine.Step(1 / 60f);
            Assert.True(bob.Lying);
            me.Attacks();
            Assert.Equal(7, me.Combo);

            Engine.Wait(1.5f);
            bob.GetComponent<Animator>().Play("Idle");
            bob.Dizzy = true;
            Engine.Step(1 / 60f);
            me.Attacks();
            Assert.Equal(6, me.Combo);
        }

        #endregion
    }
}
