/*
 * Drives one fighter over Google Play Games real-time multiplayer. The locally controlled copy
 * (IsControllable) collects changed position, velocity, speed, facing, HP, grounding and buff into
 * a shared NetGameMessage. It sends that message to all peers on a SendRate timer, or at once for
 * combos and RPCs, and resets it after each send. Remote copies apply the fields that carry values
 * in ProcessMessage, ease toward the received position in FixedUpdate and run a fixed set of named
 * RPC methods. Both kinds of copy turn combo steps, HP changes and negative buffs into effects,
 * sounds and a delayed death.
 */
using System.Collections;
using System.Collections.Generic;
using IXTEVIO.Enums;
using IXTEVIO.Models;
using IXTEVIO.Views;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace IXTEVIO.Controllers
{
    public class FighterController : HeroControllerBase
    {
        /// <summary>
        /// On the local copy this is the outgoing buffer, filled by SendingUpdatedState, EmitRPC
        /// and combo changes. On a remote copy it is replaced by each received message, which is
        /// where D and P read their RPCArgs.
        /// </summary>
        private NetGameMessage _currentState = new NetGameMessage();

        public ParticipantProfileUI ProfileUI;
        public FighterCustomization Customization;

        [HideInInspector]
        public HeadIndicatorUI HeadIndicator;

        public FXItem[] NegativeEffects;
        public FXItem PunchEffect;
        public FXItem Punch2Effect;
        public FXItem KickEffect;
        public FXItem JumpKickEffect;
        public FXItem GroundPoundEffect;
        public FXItem GroundPoundImpactEffect;
        public FXItem HitEffect;
        public FXItem CoughBloodEffect;
        public FXItem HeadBloodBurstEffect;
        public FXItem FleshExplodeEffect;
        public FXItem MiniShockEffect;

        public Collider2D BodyCollider;

        public bool IsServer { get; private set; }

        private int _currentMessageId = 0;
        private int _prevFacingDir = -1;
        private Vector2 _currentVelocity;
        private int _prevSpeed;
        private int _prevHitPoints;
        private Vector2 _prevPosition;
        private bool _prevGrounded;
        private NegativeBuffs _prevNegativeBuff;
        /// <summary>
        /// Seconds a timed buff lasts before Update clears it.
        /// </summary>
        private float _negativeBuffDuration = 3;
        /// <summary>
        /// Position a remote copy eases toward in FixedUpdate.
        /// </summary>
        private Vector2 _predictedPos;
        private float _syncDelay = 0;
        private float _prevSyncTime = 0;
        private bool _usePrediction = false;
        private bool _initApperance = false;
        private bool _initSendMessage = false;
        private float _negativeBuffDeltaTime;
        private IRealTimeMultiplayerClient _realTime;
        private Coroutine _sendUpdateRoutine;

        // The methods a peer may call by name, with the number of arguments each reads.
        private static readonly Dictionary<string, int> RPCArgumentCounts = new Dictionary<string, int>
        {
            { "Jump", 0 }, { "GND", 0 }, { "KFB", 0 }, { "D", 1 }, { "P", 1 }, { "B", 0 }
        };

        public ArrowPointing ArrowPointer { get; set; }

        protected override void OnPropertyChanged(string propName)
        {
            base.OnPropertyChanged(propName);
            if (propName == "Combo")
            {
                if (IsControllable)
                {
                    // Combo changes are sent at once instead of waiting for the next timed state
                    // update.
                    _currentState.Combo = Combo;
                    _currentState.Order = ++_currentMessageId;
                    EmitState(false, _currentState);
                }

                // A Combo of 0 or lower falls in this branch but plays nothing, since every case
                // here checks 1 to 5.
                if (Combo <= 5)
                {
                    if (!HoldingWeapon)
                    {
                        // Unarmed: steps 1 to 3 use the first punch clip, 4 the second punch and 5
                        // the first kick.
                        if (Combo >= 1 && Combo <= 3)
                        {
                            PunchEffect.Show();
                            PlayClip(PunchClips[0]);
                        }
                        else if (Combo == 4)
                        {
                            Punch2Effect.Show();
                            PlayClip(PunchClips[1]);
                        }
                        else if (Combo == 5)
                        {
                            KickEffect.Show();
                            PlayClip(KickClips[0]);
                        }
                    }
                    else if (Combo >= 1 && Combo <= 5) // attack with weapon
                    {
                        PlayClip(WeaponSwingClip);
                    }
                }
                else if (Combo == 15 || Combo == 16) //jump kick
                {
                    // Both 15 and 16 play the jump kick clip, but only 15 shows the effect. Combo
                    // values not matched by any branch play nothing.
                    if (Combo == 15)
                    {
                        JumpKickEffect.Show();
                    }
                    PlayClip(JumpKickClip);
                }
                else if (Combo == 19 || Combo == 14 || Combo == 20 || Combo == 17) // throw
                {
                    PlayClip(ThrowClip);
                }
                else if (Combo == 8) // run kick
                {
                    PlayClip(RunKickClip);
                }
                else if (Combo == 6)
                {
                    PlayClip(KickClips[1]);
                }
                else if (Combo == 9 || Combo == 18)
                {
                    PlayClip(WeaponSwingClip);
                }
            }
            else if (propName == "HP")
            {
                // HP over TotalHitPoint as a 0 to 1 fill, so 30 of 120 gives 0.25.
                ProfileUI.UpdateHPBar(HP / (float)TotalHitPoint);
                if (HP <= 0)
                {
                    // Dead stops the knockback and death from repeating when HP stays at or below
                    // zero on later changes.
                    if (!Dead)
                    {
                        // Knocked away opposite to facing. Die runs after 3 seconds so the fall
                        // can play out.
                        BlownAway(-FacingDir);
                        Dead = true;
                        StartCoroutine(DelayDie(3));
                    }
                }
                else
                {
                    // Any HP value above zero shakes the game camera, whether HP went up or down.
                    MultiplayerManager.Instance.GameCamera.CamShake.Shake();
                }
            }
        }

        private IEnumerator DelayDie(float sec)
        {
            yield return new WaitForSeconds(sec);
            Die();
        }

        void OnEnable()
        {
            _realTime = PlayGamesPlatform.Instance.RealTime;

            // _initSendMessage becomes true only in Start, so on the first enable Start is left to
            // begin the loop. Later enables restart it, stopping any old loop first so that only
            // one runs.
            if (_initSendMessage && IsControllable)
            {
                if (_sendUpdateRoutine != null)
                {
                    StopCoroutine(_sendUpdateRoutine);
                }
                _sendUpdateRoutine = StartCoroutine(UpdatingStateRoutine(MultiplayerManager.Instance.SendRate));
            }
        }

        void OnDisable()
        {
            if (IsControllable)
            {
                if (_sendUpdateRoutine != null)
                {
                    StopCoroutine(_sendUpdateRoutine);
                }
            }
        }

        protected override void Start()
        {
            base.Start();

            // Stops the body collider from colliding with this fighter's own colliders.
            if (BodyCollider && Colliders != null && Colliders.Length > 0)
            {
                for (int i = 0; i < Colliders.Length; i++)
                {
                    Collider2D c = Colliders[i];
                    Physics2D.IgnoreCollision(BodyCollider, c);
                }
            }

            // Kept off until a Burn or Shock buff turns it on in SetNegativeBuff.
            BodyCollider.enabled = false;

            if (ProfileUI)
            {
                ProfileUI.SetDisplay(name);
                ProfileUI.gameObject.SetActive(true);
            }


            if (!IsControllable)
            {
                // Remote copies are moved by interpolation in FixedUpdate, so their physics
                // velocity and gravity are zeroed.
                selfRigid2D.velocity = Vector2.zero;
                selfRigid2D.gravityScale = 0;
            }
            else
            {
                _sendUpdateRoutine = StartCoroutine(UpdatingStateRoutine(MultiplayerManager.Instance.SendRate));
                _initSendMessage = true;
                _usePrediction = false;
                // Marks appearance as done so LateUpdate does not read peer initial states for the
                // local copy.
                _initApperance = true;
                Customization.Init();
                HeadIndicator.Init();
                // The customization component is removed once it has applied the appearance.
                Destroy(Customization);
            }
        }

        protected override void Update()
        {
            base.Update();
            // Counts the timed buff in scaled time. After _negativeBuffDuration seconds,
            // SetNegativeBuff(None) stops its effects and clears it.
            if (_currentNegativeBuff != NegativeBuffs.None)
            {
                _negativeBuffDeltaTime += Time.deltaTime;
                if (_negativeBuffDeltaTime >= _negativeBuffDuration)
                {
                    SetNegativeBuff(NegativeBuffs.None);
                }
            }
        }

        void LateUpdate()
        {
            if (!IsControllable && !_initApperance)
            {
                // Set before the lookup, so the initial state is read at most once, even if none
                // had arrived yet.
                _initApperance = true;
                var rtm = RTMListener.Instance;
                if (rtm != null && rtm.InitStates.Count > 0)
                {
                    // The initial state is indexed by this fighter's PID. Its "n" key, when
                    // present and non-empty, supplies the display name.
                    var gameState = rtm.InitStates[PID];

                    if (Customization)
                    {
                        Customization.Init(gameState);
                    }

                    if (HeadIndicator)
                    {
                        HeadIndicator.Init(gameState);
                    }

                    if (gameState != null && !string.IsNullOrEmpty(gameState.GetString("n", null)))
                    {
                        var displayName = gameState.GetString("n", name);
                        if (ProfileUI)
                        {
                            ProfileUI.SetDisplay(displayName);
                        }
                    }

                    Destroy(Customization);
                }
            }
        }

        protected override void FixedUpdate()
        {
            if (IsControllable)
                base.FixedUpdate();
            else
            {
                // In FixedUpdate, Time.deltaTime is the fixed step. With a step of 0.02 the factor
                // is 0.3, so the fighter closes 30% of the gap to _predictedPos on each step.
                selfRigid2D.position = Vector3.Lerp(selfRigid2D.position, _predictedPos, 15 * Time.deltaTime);
            }
        }

        /// <summary>
        /// Send loop for the local copy. It runs until stopped in OnDisable or replaced in
        /// OnEnable.
        /// </summary>
        IEnumerator UpdatingStateRoutine(float rate)
        {
            while (true)
            {
                // Waits rate seconds of scaled time, so slow motion lengthens the interval. A rate
                // of zero or less sends every frame.
                if (rate > 0)
                {
                    var t = 0f;
                    while (t < rate)
                    {
                        t = t + Time.deltaTime;

                        yield return null;
                    }
                }
                else
                {
                    yield return null;
                }

                SendingUpdatedState();
            }
        }

        private void SendingUpdatedState()
        {
            // A field is copied into the message only when it differs from the last value recorded
            // here, which keeps updates small.
            if (_prevGrounded != IsGrounded)
            {
                _prevGrounded = IsGrounded;
                _currentState.Grounded = IsGrounded;
            }

            if (_prevNegativeBuff != _currentNegativeBuff)
            {
                _prevNegativeBuff = _currentNegativeBuff;
                _currentState.NegativeBuff = _currentNegativeBuff;
            }

            if (_prevPosition != selfRigid2D.position)
            {
                _prevPosition = selfRigid2D.position;
                _currentState.Position = _prevPosition;
            }

            if (_currentVelocity != selfRigid2D.velocity)
            {
                _currentVelocity = selfRigid2D.velocity;
                _currentState.Velocity = _currentVelocity;
            }

            if (_prevSpeed != Speed)
            {
                _prevSpeed = Speed;
                // These casts narrow: Speed must fit 0 to 255 and HP the short range, or the sent
                // values wrap.
                _currentState.Speed = (byte)Speed;
            }

            if (_prevFacingDir != FacingDir)
            {
                _prevFacingDir = FacingDir;
                _currentState.FacingDirection = FacingDir;
            }

            if (_prevHitPoints != HP)
            {
                _prevHitPoints = HP;
                _currentState.HP = (short)HP;
            }

            // Sends only when the message's Type is no longer DEFAULT. Order numbers each outgoing
            // message in sequence.
            if (_currentState.Type != GameMessageType.DEFAULT)
            {
                _currentState.Order = ++_currentMessageId;
                EmitState(false, _currentState);
            }
        }

        public void ProcessMessage(NetGameMessage message)
        {
            // Time between consecutive received messages, used as the extrapolation interval when
            // prediction is on.
            _syncDelay = Time.realtimeSinceStartup - _prevSyncTime;
            _prevSyncTime = Time.realtimeSinceStartup;

            // Stored first so that the RPC handlers invoked below read this message's arguments.
            _currentState = message;

            if (_currentState.Grounded.HasValue)
            {
                IsGrounded = _currentState.Grounded.Value;
            }

            if (_currentState.NegativeBuff.HasValue)
            {
                SetNegativeBuff(_currentState.NegativeBuff.Value);
            }

            if (_currentState.Speed.HasValue)
            {
                Speed = _currentState.Speed.Value;
            }

            if (_currentState.FacingDirection.HasValue)
            {
                FacingDir = _currentState.FacingDirection.Value;
            }

            if (_currentState.Velocity.HasValue)
            {
                _currentVelocity = _currentState.Velocity.Value;
            }

            if (_currentState.Position.HasValue)
            {
                _prevPosition = selfRigid2D.position;
                _predictedPos = _currentState.Position.Value;
                if (_usePrediction)
                {
                    // With prediction on, the position is pushed ahead by velocity times the
                    // delay: position (2, 0), velocity (4, 0) and a 0.1 s gap give (2.4, 0).
                    // _usePrediction starts false.
                    _predictedPos += _currentVelocity * _syncDelay;
                }
            }

            if (_currentState.Combo.HasValue)
            {
                Combo = _currentState.Combo.Value;
            }

            if (_currentState.HP.HasValue)
            {
                HP = _currentState.HP.Value;
            }

            int rpcArgumentCount;
            // Runs only names listed in RPCArgumentCounts, and only when enough arguments arrived.
            // A "D" with no RPCArgs is ignored, while extra arguments are allowed.
            if (!string.IsNullOrEmpty(_currentState.RPCName) && RPCArgumentCounts.TryGetValue(_currentState.RPCName, out rpcArgumentCount)
                && (_currentState.RPCArgs == null ? 0 : _currentState.RPCArgs.Length) >= rpcArgumentCount)
            {
                // Calls the method of that name on this component, such as D or P.
                var eventDelegate = new EventDelegate(this, _currentState.RPCName);
                eventDelegate.Execute();
            }
        }

        public void EmitState(bool reliable, GameState state)
        {
            _realTime.SendMessageToAll(reliable, state.ToBytes());
            // Reset after sending so the shared buffer carries only changes made after this
            // message.
            state.Reset();
        }

        public void EmitState(bool reliable, NetGameMessage state)
        {
            _realTime.SendMessageToAll(reliable, state.SerializeToBytes());
            state.Reset();
        }

        public void EmitRPC(bool reliable, string rpcName, params string[] parameters)
        {
            // Any state fields already set in the buffer go out in the same message as the RPC.
            _currentState.RPCName = rpcName;
            _currentState.RPCArgs = parameters;
            EmitState(reliable, _currentState);
        }

        public void EmitRPC(bool reliable, string rpcName, object[] parameters)
        {
            string[] messageParams = null;
            if (parameters != null && parameters.Length > 0)
            {
                messageParams = new string[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    // Each argument becomes its ToString text, with null kept as null. A null or
                    // empty array sends no arguments.
                    messageParams[i] = parameters[i] != null ? parameters[i].ToString() : null;
                }
            }
            EmitRPC(reliable, rpcName, messageParams);
        }

        public void PromoteToServer()
        {
            IsServer = true;
        }

        private void ShowFx(GameObject fx)
        {
            fx.SetActive(false);
            fx.SetActive(true);
        }

        /// <summary>
        /// BleedHead, FleshExplode and MiniShock only play a one-off effect and leave the current
        /// buff and its timer unchanged.
        /// </summary>
        void SetNegativeBuff(NegativeBuffs negativeBuff)
        {
            if (negativeBuff == NegativeBuffs.BleedHead)
            {
                HeadBloodBurstEffect.Show();
            }
            else if (negativeBuff == NegativeBuffs.FleshExplode)
            {
                // Shown at the pivot's current position.
                FleshExplodeEffect
                    .MountTo(null)
                    .Show(Pivot.position);
            }
            else if (negativeBuff == NegativeBuffs.MiniShock)
			{
				MiniShockEffect.Show();
			}
            else
            {
                // Other buffs restart the timer and stop every timed effect before showing the new
                // one. With no NegativeEffects configured nothing else changes, including the
                // current buff.
                _negativeBuffDeltaTime = 0;
                if (NegativeEffects != null && NegativeEffects.Length > 0)
                {
                    foreach (var effect in NegativeEffects)
                    {
                        effect.Stop();
                    }

                    if (negativeBuff != NegativeBuffs.None)
                    {
                        _currentNegativeBuff = negativeBuff;
                        // Buff values map to array slots offset by one, so the buff with value 1
                        // shows NegativeEffects[0]. The enum order must match the array order.
                        NegativeEffects[(int)(negativeBuff - 1)].Show();
                        if (negativeBuff == NegativeBuffs.Burn || negativeBuff == NegativeBuffs.Shock)
                        {
                            // Burn and Shock turn on the body collider. Other timed buffs leave it
                            // as it was.
                            BodyCollider.enabled = true;
                        }
                    }
                    else
                    {
                        BodyCollider.enabled = false;
                        _currentNegativeBuff = negativeBuff;
                    }
                }
            }
        }

        protected override void Jump()
        {
            base.Jump();

            // Sent only when _groundedTime is exactly zero and this copy is local.
            if (_groundedTime == 0f && IsControllable)
            {
                EmitRPC(false, "Jump");
            }
        }

        protected override void Die()
        {
            base.Die();

            var mm = MultiplayerManager.Instance;
            if (IsControllable)
            {
                // The local player loses input, and the camera switches to free mode to follow
                // players who still have HP.
                mm.GInput.SetActive(false);
                mm.GameCamera.SetFreeMode(true);
            }
            // Called on the death of every copy, local or remote.
            mm.CheckGame(false);

            if (HeadIndicator)
            {
                HeadIndicator.SetState(HeadIndicatorUI.IndicatorState.Dead);
            }

            if (ArrowPointer)
            {
                ArrowPointer.Show(false);
            }
        }

        protected override void GND()
        {
            base.GND();

            if (IsControllable)
            {
                EmitRPC(false, "GND");
            }

            if (HitEffect != null)
            {
                HitEffect.Show();
            }
        }

        protected override void KFB()
        {
            base.KFB();

            if (IsControllable)
            {
                EmitRPC(false, "KFB");
            }
        }

        public override void ReceiveDamage(WeaponBase weapon, bool hitHard = false)
        {
            base.ReceiveDamage(weapon, hitHard);

            // A BleedSide hit from a holder who is in the air deals damage but gives no buff. A
            // fighter who is Lying or Flying also gets no buff.
            if (weapon.NegativeBuff == NegativeBuffs.BleedSide && weapon.Holder && !weapon.Holder.IsGrounded)
            {
                return;
            }

            if (Lying || Flying)
            {
                return;
            }

            SetNegativeBuff(weapon.NegativeBuff);
        }

        public override void ReceiveDamage(DangerObject dangerObject)
        {
            base.ReceiveDamage(dangerObject);
            SetNegativeBuff(dangerObject.NegativeBuff);
            // One-shot dangers are announced by object name so that peers trigger the same object
            // through D.
            if (dangerObject.OneShot)
            {
                EmitRPC(false, "D", dangerObject.name);
            }
        }

        public override void AffectedByNegativeBuffOf(HeroControllerBase hc)
        {
            var negativeBuff = hc.GetNegativeBuff();
            // Only spreads to a fighter with no current buff. The second check returns when the
            // other fighter's buff is also None.
            if (_currentNegativeBuff != NegativeBuffs.None || negativeBuff == _currentNegativeBuff)
            {
                return;
            }

            if (!negativeBuff.IsOneOf(NegativeBuffs.Burn, NegativeBuffs.Shock))
            {
                return;
            }

            ReduceHealth(20);
            // Knocked away from the source: a source at x 1 and this fighter at x 3 give direction
            // 1.
            var direction = hc.selfTransform.position.x < selfTransform.position.x ? 1 : -1;
            BlownAway(direction);

            // A fighter already lying after the knockback takes the damage but not the buff.
            if (!Lying)
            {
                SetNegativeBuff(hc.GetNegativeBuff());
            }
        }

        void D()
        {
            string objName = _currentState.RPCArgs[0];
            // GameObject.Find returns one object with that name, so danger object names need to be
            // distinct for peers to hit the same one.
            var danger = GameObject.Find(objName);
            if (danger)
            {
                var dangerInfo = danger.GetComponent<DangerObject>();
                if (dangerInfo)
                {
                    dangerInfo.ActivateDamage();
                }
            }
        }

        void P()
        {
            PlayClip(PickUpWeaponClip);
            // Runs the remote pickup. PickItemUp does not send again because this copy is not
            // controllable.
            PickItemUp(null, _currentState.RPCArgs[0]);
        }

        public void ReUse()
        {
            ResetCharacterState();
            if (HeadIndicator)
            {
                HeadIndicator.SetState(HeadIndicatorUI.IndicatorState.Normal);
            }
            if (ArrowPointer)
            {
                ArrowPointer.Show(true);
            }
            if (IsControllable)
            {
                var mm = MultiplayerManager.Instance;
                mm.GameCamera.SetFreeMode(false);
                // The local player's fighter becomes the camera target again and free mode ends.
                mm.GameCamera.Target = selfTransform;
                mm.Reset();
            }
        }

        protected override void PickItemUp(string itemTag, string itemName)
        {
            base.PickItemUp(itemTag, itemName);

            if (IsControllable)
            {
                PlayClip(PickUpWeaponClip);
                EmitRPC(false, "P", itemName);
            }
        }

        void B()
        {
            // Replays the knockback using this copy's own FacingDir, since the B message carries
            // no direction.
            BlownAway(FacingDir);
        }

        protected override void BlownAway(int direction)
        {
            base.BlownAway(direction);

            // Remote copies do not emit, so a received B is not echoed back.
            if (IsControllable)
            {
                EmitRPC(false, "B");
            }
        }

        public override void OnGroundPoundStart()
        {
            if (GroundPoundEffect != null)
            {
                GroundPoundEffect.Show();
            }
        }

        public override void OnGroundPound()
        {
            base.OnGroundPound();
            if (GroundPoundEffect != null)
            {
                GroundPoundEffect.Stop();
            }

            if (GroundPoundImpactEffect != null)
            {
                GroundPoundImpactEffect.Show();
            }
            PlayClip(Combo2HitClip);
        }

        public override void OnCoughBloodStart()
        {
            base.OnCoughBloodStart();

            if (CoughBloodEffect)
            {
                CoughBloodEffect.Show();
            }
        }

        public void InvokeAnimationEvent(string eventName)
        {
            // Looks up the named method on this component when called, so an animation event name
            // must match a method here.
            var func = new EventDelegate(this, eventName);
            func.Execute();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Contact with a layer 14 collider of a remote hero can pass on that hero's Burn or
            // Shock.
            if (other.gameObject.layer == 14) // negative effects
            {
                var hc = other.GetComponentInParent<HeroControllerBase>();
                if (hc && !hc.IsControllable)
                {
                    AffectedByNegativeBuffOf(hc);
                }
                else if (hc && hc.IsControllable)
                {
                    // Touching such a collider of a locally controlled hero increments the
                    // achievement by one step while it is still locked.
                    var api = PlayGamesPlatform.Instance;
                    var achievementId = "YOUR_ACHIEVEMENT_ID";
                    if (!api.GetAchievement(achievementId).IsUnlocked)
                    {
                        api.IncrementAchievement(achievementId, 1, null);
                    }
                }
            }
        }
    }
}
