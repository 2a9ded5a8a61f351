/*
 * Runs one fighter in a 2D brawler. Each frame, Update reads the animator's layer-0 state and
 * advances the timers for combos, running attacks, lying, dizziness and hit counts, then reads
 * input last; FixedUpdate turns Speed, RunningAttack or DizzyRun into horizontal velocity. Most
 * state sits in properties whose setters call OnPropertyChanged only when the value really
 * changes, and that method pushes the value to the Animator, audio sources and rigidbody and
 * restarts the matching timers. Attack picks a Combo number, animation events (the On... methods)
 * later run the hit checks, and the ReceiveDamage overloads pick a stagger, knock-back or dizzy
 * run before cutting HP. Start must run first, because every property notification uses _animator.
 */
using System;
using IXTEVIO.Enums;
using UnityEngine;
using IXTEVIO.Controllers;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace IXTEVIO.Models
{
	/// <summary>
	/// Abstract base for hero controllers. selfTransform, selfRigid2D, TransportForce,
	/// AddDelayCallback and the base Update are inherited, and the virtual methods are the hooks
	/// that subclasses override.
	/// </summary>
	public abstract class HeroControllerBase : TransportableObjects
	{
		[HideInInspector]
		public int OrderId = 1;

		/// <summary>
		/// Centre of the ground overlap circle (layer mask 1 &lt;&lt; 9), of the pickup and
		/// opponent search in Attack, and of the radius-2 circle in OnGroundPound.
		/// </summary>
		public Transform GroundChecker;
		public Transform Pivot;

		/// <summary>
		/// Size and offset from Pivot of the box that CheckInput casts one unit ahead while
		/// airborne to stop walking into a wall.
		/// </summary>
		public Vector2 HorizonWallCheckBoxSize;
		public Vector2 HorizonWallCheckOffset;

		/// <summary>
		/// Each detector gives the Position and BoxSize for a zero-distance box cast;
		/// OtherPlayerDetector only looks for an opponent in front during Attack.
		/// </summary>
		public AbstractDamageDetector PunchDetector, KickDetector, KneeDetector, JumpKickDetector, OtherPlayerDetector;

		public Transform ShortWeaponPlacement, MeleeWeaponPlacement, HeavyObjectPlacement, ThrowableWeaponPlacement;

		public Transform Body;
		/// <summary>
		/// Entries 0 and 1 are treated as this hero's own colliders and skipped in overlap results,
		/// so at least two are needed; entry 0 is switched off while Lying.
		/// </summary>
		public Collider2D[] Colliders;

		public GameObject DieEffect;

		public bool IsControllable = true;

		public string PID { get; set; }

		public bool IsMale;

		/// <summary>
		/// PlayClip picks the source by its interuptable flag; Start sets both sources and the die
		/// source to the "sfx" preference volume.
		/// </summary>
		public AudioSource InteruptableAudio;
		public AudioSource UnInteruptableAudio;
		public AudioSource DieClipAudioSource;

		public AudioClip[] KickClips;
		public AudioClip[] PunchClips;

		public AudioClip HurtClip;
		public AudioClip DizzyClips;
		public AudioClip RunDizzyClip;
		public AudioClip RunClip;
		public AudioClip JumpClip;
		public AudioClip JumpKickClip;
		public AudioClip RunKickClip;
		public AudioClip ThrowClip;
		public AudioClip PickUpWeaponClip;
		public AudioClip WeaponSwingClip;
		public AudioClip Combo2HitClip;

		/// <summary>
		/// The x part is multiplied by the hit direction sign, so direction -1 gives (-20, 15) with
		/// the default.
		/// </summary>
		public Vector2 BlownForce = new Vector2 (20, 15);

		/// <summary>
		/// Starting and reset HP; HP is a short and is never clamped, so checks use HP &gt; 0.
		/// </summary>
		public short TotalHitPoint = 300;
		/// <summary>
		/// Once HitReceived reaches this count the hero turns Dizzy and the count restarts at zero.
		/// </summary>
		public int MaxHitReceived = 4;


		public float JumpForce = 20;
		public float MoveSpeed = 10;

		public float GroundCheckRadius = 0.2f;

		/// <summary>
		/// TimeToResetCombo is how long a timed combo stays before being cleared; TimeBetweenCombo
		/// is the minimum gap before the next chain step.
		/// </summary>
		public float TimeToResetCombo = 1;
		public float TimeBetweenCombo = 0.2f;

		/// <summary>
		/// Seconds of continuous running before Attack gives the running attack (Combo 8) instead
		/// of a normal chain step.
		/// </summary>
		public float TimeAllowRunningAttack = 0.5f;
		public float RunningAttackDuration = 1;

		public float TimeRecoverFromDizzy = 1;

		public float RunningDizzyDuration = 2;

		/// <summary>
		/// After this many seconds in a lying state, with HP above zero, the animator is forced
		/// into "GetUp".
		/// </summary>
		public float MaxLyingTime = 3;

		/// <summary>
		/// Minimum grounded time before a controllable hero may jump again.
		/// </summary>
		public float TimeBetweenJump = 0.3f;

		protected Animator _animator;
		protected WeaponBase _holdingWeapon;

		/// <summary>
		/// Holds -1 or 1 and is used as the x sign for movement and casts.
		/// </summary>
		sbyte _facingDir = -1;

		bool _isGrounded;

		byte _speed;
		byte _combo;
		int _hitReceived;

		bool _runningAttack;

		bool _dizzy;
		bool _dizzyRun;

		bool _flying;
		bool _lying;

		bool _tempDisableGroundedCheck;

		string _lastDamageDealer;

		short _currentHitPoints;

		/// <summary>
		/// Toggled by OnRunningAttackDamageCheck; while true during a running attack, the knee box
		/// is checked every frame.
		/// </summary>
		bool _runningAttackDamage;
		float _tempDisableGroundedCheckDeltaTime;
		bool _moveable = true;

		/// <summary>
		/// True while the current Combo is one that CheckCombo clears after a delay rather than on
		/// the next frame.
		/// </summary>
		bool _resetComboOverTime;
		float _resetComboDeltaTime;

		float _runningDeltaTime;
		float _runningAttackDeltaTime;

		float _resetHitReceivedDeltaTime;
		float _resetDizzyDeltaTime;

		float _lyingDeltaTime;

		/// <summary>
		/// Grows each frame the ground check passes and is zeroed on every Grounded change and
		/// jump; Jump compares it with TimeBetweenJump.
		/// </summary>
		protected float _groundedTime;

		bool _jumpKicking;

		/// <summary>
		/// Cached from animator layer 0 at the start of each Update so the later checks in that
		/// frame see the same state.
		/// </summary>
		int tagHash;
		int nameHash;

		/// <summary>
		/// Set by PickItemUp and looked up by name with GameObject.Find in OnPickItem.
		/// </summary>
		protected string _pickingObjectName;

		protected NegativeBuffs _currentNegativeBuff;

		protected bool _won;

		/// <summary>
		/// Offset from the hero to the die effect, taken in Start, so Die can put the detached
		/// effect back in the same relative place.
		/// </summary>
		Vector3 _dieEffectOffset;

		public bool UseWeapon {
			get;
			protected set;
		}

		public string LastDamageDealer {
			get {
				return _lastDamageDealer;
			}
			set {
				_lastDamageDealer = value;
			}
		}

		/// <summary>
		/// The getter returns _holdingWeapon; the setter notifies only on change, and that
		/// notification updates the weapon flags in the animator.
		/// </summary>
		public WeaponBase HoldingWeapon {
			get {
				return _holdingWeapon;
			}
			set { 
				if (_holdingWeapon != value) {
					_holdingWeapon = value;
					OnPropertyChanged ("HoldingWeapon");
				}
			}
		}

		public bool Dead {
			get;
			set;
		}

		/// <summary>
		/// The notification key is "Grounded", not the property name, and OnPropertyChanged matches
		/// on that key.
		/// </summary>
		public bool IsGrounded {
			get {
				return _isGrounded;
			}
			set {
				if (_isGrounded != value) {
					_isGrounded = value;
					OnPropertyChanged ("Grounded");
				}
			}
		}

		public sbyte FacingDir {
			get {
				return _facingDir;
			}
			set {
				if (_facingDir != value) {
					_facingDir = value;
					OnPropertyChanged ("FacingDir");
				}
			}
		}

		public byte Speed {
			get {
				return _speed;
			}
			set {
				if (_speed != value) {
					_speed = value;
					OnPropertyChanged ("Speed");
				}
			}
		}

		public byte Combo {
			get {
				return _combo;
			}
			set {
				if (_combo != value) {
					_combo = value;
					OnPropertyChanged ("Combo");
				}
			}
		}

		public int HitReceived {
			get {
				return _hitReceived;
			}
			set {
				if (_hitReceived != value) {
					_hitReceived = value;
					OnPropertyChanged ("HitReceived");
				}
			}
		}

		public bool RunningAttack {
			get {
				return _runningAttack;
			}
			set {
				if (_runningAttack != value) {
					_runningAttack = value;
					OnPropertyChanged ("RunningAttack");
				}
			}
		}

		public bool Dizzy {
			get {
				return _dizzy;
			}
			set {
				if (_dizzy != value) {
					_dizzy = value;
					OnPropertyChanged ("Dizzy");
				}
			}
		}

		public bool DizzyRun {
			get {
				return _dizzyRun;
			}
			set {
				if (_dizzyRun != value) {
					_dizzyRun = value;
					OnPropertyChanged ("DizzyRun");
				}
			}
		}

		public bool Flying {
			get {
				return _flying;
			}
			set {
				if (_flying != value) {
					_flying = value;
					OnPropertyChanged ("Flying");
				}
			}
		}

		public bool Lying {
			get {
				return _lying;
			}
			set {
				if (_lying != value) {
					_lying = value;
					OnPropertyChanged ("Lying");
				}
			}
		}

		/// <summary>
		/// Notifies with the key "DisabledGrounded"; CheckMovableAndGrounded later clears the field
		/// directly, so re-enabling the check sends no notification.
		/// </summary>
		public bool TempDisableGroundedCheck {
			get {
				return _tempDisableGroundedCheck;
			}
			set {
				if (_tempDisableGroundedCheck != value) {
					_tempDisableGroundedCheck = value;
					OnPropertyChanged ("DisabledGrounded");
				}
			}
		}

		/// <summary>
		/// Changes notify "HP", but nothing here reacts to that key, so subclasses that override
		/// OnPropertyChanged can.
		/// </summary>
		public short HP {
			get {
				return _currentHitPoints;
			}
			set {
				if (_currentHitPoints != value) {
					_currentHitPoints = value;
					OnPropertyChanged ("HP");
				}
			}
		}

		/// <summary>
		/// Puts the hero back to its starting state: timers first, then properties. The properties
		/// fire notifications, so _animator must already be assigned by Start.
		/// </summary>
		protected void ResetCharacterState ()
		{

			LastDamageDealer = null;

			_runningAttackDamage = false;
			_tempDisableGroundedCheckDeltaTime = 0;
			_moveable = true;
			_resetComboOverTime = false;
			_resetComboDeltaTime = _runningDeltaTime = _runningAttackDeltaTime = _resetHitReceivedDeltaTime = _resetDizzyDeltaTime = 0;
			_lyingDeltaTime = 0;
			_groundedTime = 0;
			_jumpKicking = false;
			_pickingObjectName = string.Empty;
			_won = false;
			_currentNegativeBuff = NegativeBuffs.None;

			// HitReceived = 0 only restarts the hit timer, because the hurt branch needs a value
			// above zero.
			HP = TotalHitPoint;
			Dead = false;
			HitReceived = 0;
			Flying = false;
			Dizzy = false;
			DizzyRun = false;
			RunningAttack = false;
			Lying = false;
			UseWeapon = false;
			// Undoes the deactivation that Die schedules on the parent object.
			selfTransform.parent.gameObject.SetActive (true);
			Dead = false;
			HP = TotalHitPoint;
			TransportForce = 0;
			Speed = 0;
			IsGrounded = true;
			_animator.SetBool ("Win", false);
			TempDisableGroundedCheck = false;
			Combo = 0;

		}

		/// <summary>
		/// Central reaction to property changes, keyed by the strings the setters pass; setting
		/// other properties in here re-enters this method.
		/// </summary>
		protected virtual void OnPropertyChanged (string propName)
		{
			if (propName == "Grounded") {
				_animator.SetBool ("Grounded", IsGrounded);
				_groundedTime = 0;
				if (!IsGrounded) {
					StopAudioIfPlaying (RunClip, false);
				} else {
					if (Speed > 0)
						PlayClip (RunClip, false, true);
				}
			} else if (propName == "FacingDir") {
				// Facing -1 gives min(1, 0) * 180 = 0 degrees, and facing 1 gives min(1, 2) * 180
				// = 180 degrees, so facing right turns the body around Y.
				float euller = Mathf.Min (1, 1 + FacingDir) * 180;
				selfTransform.localRotation = Quaternion.Euler (0, euller, 0);
			} else if (propName == "Speed") {
				Vector2 velocity = selfRigid2D.velocity;
				// Stopping keeps only TransportForce on x, and a grounded hero also has its
				// vertical velocity zeroed.
				velocity = new Vector2 (Speed == 0 ? TransportForce : velocity.x, IsGrounded ? 0 : velocity.y);
				selfRigid2D.velocity = velocity;

				_animator.SetInteger ("Speed", Speed);

				if (Speed > 0 && IsGrounded && !Dizzy && !DizzyRun) {
					PlayClip (RunClip, false, true);
				} else {
					StopAudioIfPlaying (RunClip, false);
				}
			} else if (propName == "DisabledGrounded") {
				_tempDisableGroundedCheckDeltaTime = 0;
				if (TempDisableGroundedCheck)
					IsGrounded = false;
			} else if (propName == "Combo") {
				_resetComboDeltaTime = 0;
				_runningDeltaTime = 0;

				// Combos 1-3, 9, 15, 16 and 18 are cleared later by CheckCombo. With
				// TimeToResetCombo 1, Combo 9 starts at 0.7, so with a short weapon (limit 1.2) it
				// clears after 0.5 s. Combo 15 starts at -0.7 and lasts 1.7 s without a weapon.
				if (Combo >= 1 && Combo <= 3 || Combo == 9 || Combo == 15 || Combo == 16 || Combo == 18) {
					_resetComboOverTime = true;
					if (Combo == 9) {
						_resetComboDeltaTime += TimeToResetCombo * 0.7f;
					} else if (Combo == 15) {
						_resetComboDeltaTime = -TimeToResetCombo * 0.7f;
					}
				} else if (Combo == 8) {
					// Combo 8 begins the running attack, which FixedUpdate slows down and
					// CheckRunningAttack ends.
					RunningAttack = true;
				}

				_animator.SetInteger ("Combo", Combo);

				if (Combo > 0) {
					// Combo 0 only updates the integer, so clearing a combo never fires another
					// attack.
					_animator.SetTrigger ("Attack");
				}
			} else if (propName == "RunningAttack") {
				_runningAttackDeltaTime = 0;
				_animator.SetBool ("RunningAttack", RunningAttack);
				if (RunningAttack) {
					PlayClip (RunKickClip, true, false);
				}
			} else if (propName == "HitReceived") {
				_resetHitReceivedDeltaTime = 0;
				if (HitReceived > 0) {
					// The field is reset directly so no second HitReceived notification is sent;
					// the hurt reaction below still plays.
					if (HitReceived >= MaxHitReceived) {
						Dizzy = true;
						_hitReceived = 0;
					}

					PlayClip (Combo2HitClip, false, false);
					PlayClip (HurtClip, true, false);
					_animator.SetTrigger ("Hurt");
					// Being hit cancels any attack in progress.
					Combo = 0;
				}
			} else if (propName == "Dizzy") {
				_resetDizzyDeltaTime = 0;

				_animator.SetBool ("Dizzy", Dizzy);
				if (Dizzy) {
					Combo = 0;
					PlayClip (DizzyClips, false, true);
				} else {
					StopAudioIfPlaying (DizzyClips, false);
				}
			} else if (propName == "DizzyRun") {
				_resetDizzyDeltaTime = 0;

				_animator.SetBool ("DizzyRun", DizzyRun);

				if (DizzyRun) {
					_animator.SetTrigger ("Hurt");
					PlayClip (RunDizzyClip, false, true);
					Combo = 0;
				} else {
					StopAudioIfPlaying (RunDizzyClip, false);
				}
			} else if (propName == "Flying") {
				_animator.SetBool ("Flying", Flying);
				if (Flying) {
					_animator.SetTrigger ("Hurt");
					Combo = 0;
				}
			} else if (propName == "Lying") {
				
				_animator.SetBool ("Lying", Lying);
				if (Lying) {
					_lyingDeltaTime = 0;
					Combo = 0;
				}
				// Collider 0 is switched off while lying, so attacks that find targets through it
				// miss a downed hero.
				Colliders [0].enabled = !Lying;
			} else if (propName == "HoldingWeapon") {
				if (HoldingWeapon == null) {
					_animator.SetBool ("HasWeapon", false);
					_animator.SetBool ("HasThrowWeapon", false);
					_animator.SetBool ("Lift", false);
				} else {
					// Melee and short weapons share "HasWeapon", throwables use "HasThrowWeapon",
					// and any other type (heavy objects) uses "Lift".
					if (HoldingWeapon.WType == WeaponTypes.MeleeWeapons || HoldingWeapon.WType == WeaponTypes.ShortWeapons) {
						_animator.SetBool ("HasWeapon", true);
					} else if (HoldingWeapon.WType == WeaponTypes.ThrowableWeapons) {
						_animator.SetBool ("HasThrowWeapon", true);
					} else {
						_animator.SetBool ("Lift", true);
					}
				}

			}
		}

		public NegativeBuffs GetNegativeBuff ()
		{
			return _currentNegativeBuff;
		}

		protected virtual void Start ()
		{
			_animator = GetComponent<Animator> ();

			_currentHitPoints = TotalHitPoint;

			// Starting at TimeBetweenJump lets the first jump pass the grounded-time check at
			// once.
			_groundedTime = TimeBetweenJump;

			if (DieEffect) {
				_dieEffectOffset = selfTransform.position - DieEffect.transform.position;
			}

			// The default of 1 gives full volume when no "sfx" preference is saved.
			float vol = PlayerPrefs.GetFloat ("sfx", 1);
			DieClipAudioSource.volume = UnInteruptableAudio.volume = InteruptableAudio.volume = vol;
		}

		/// <summary>
		/// The order matters: CheckMovableAndGrounded computes _moveable and IsGrounded before
		/// CheckCombo and CheckInput use them, and input runs last so a new Combo lasts at least
		/// one frame before CheckCombo can clear it.
		/// </summary>
		protected override void Update ()
		{
			base.Update ();

			AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo (0);
			tagHash = stateInfo.tagHash;
			nameHash = stateInfo.shortNameHash;

			CheckWeapon ();

			CheckMovableAndGrounded ();

			CheckCombo ();

			CheckRunningAttack ();

			CheckJumpKick ();


			ProgressResetDizzy ();
			ProgressResetHitReceived ();

			CheckInput ();
		}


		/// <summary>
		/// While Flying, the knock-back velocity from BlownAway is left to physics.
		/// </summary>
		protected virtual void FixedUpdate ()
		{
			if (Flying)
				return;

			bool canMove = true;
			float multiplier = 1;

			float speed = Speed;
			// The running attack moves at full speed scaled from 1 down to 0 over
			// RunningAttackDuration, so halfway gives 0.5. A dizzy run moves at half speed. Either
			// one sets canMove so the hero keeps moving even when _moveable is false.
			if (RunningAttack) {
				speed = 1;
				multiplier = Mathf.Lerp (1, 0, _runningAttackDeltaTime / RunningAttackDuration);
			} else if (DizzyRun) {
				speed = 1;
				multiplier = 0.5f;
			} else {
				canMove = false;
			}

			Vector2 velocity = selfRigid2D.velocity;
			if (speed == 0) {
				velocity.x = TransportForce;
			} else {
				// Example: MoveSpeed 10, facing -1, speed 1, multiplier 1, TransportForce 2 gives
				// -8; when neither _moveable nor canMove holds, the result is 0, TransportForce
				// included.
				velocity.x = (FacingDir * MoveSpeed * speed * multiplier + TransportForce) * ((_moveable || canMove) ? 1 : 0);
			}

			selfRigid2D.velocity = velocity;
			
		}

		/// <summary>
		/// Returns early for a null clip or an inactive object, and does not restart a looping clip
		/// that is already playing, so repeated Speed or Grounded changes don't restart the run
		/// sound.
		/// </summary>
		protected void PlayClip (AudioClip clip, bool interuptable = true, bool loop = false)
		{
			if (clip == null || !gameObject.activeInHierarchy)
				return;
			AudioSource source = interuptable ? InteruptableAudio : UnInteruptableAudio;
			if (loop && clip == source.clip && source.isPlaying) {
				return;
			}
			source.Stop ();
			source.loop = loop;
			source.clip = clip;
			source.Play ();
		}

		/// <summary>
		/// Stops the source only when it currently holds this clip, so a different sound on the
		/// same source is left alone.
		/// </summary>
		protected void StopAudioIfPlaying (AudioClip clip, bool interuptable)
		{
			AudioSource source = interuptable ? InteruptableAudio : UnInteruptableAudio;
			if (source.clip == clip) {
				source.Stop ();
			}
		}

		/// <summary>
		/// Detaches the effect so it stays visible after the parent is deactivated 0.5 s later;
		/// ResetCharacterState reactivates the parent.
		/// </summary>
		protected virtual void Die ()
		{
			Speed = 0;
			if (DieEffect) {
				DieEffect.transform.parent = null;
				DieEffect.transform.position = selfTransform.position - _dieEffectOffset;
				DieEffect.SetActive (true);
			}
			AddDelayCallback (new Callback (() => {
				selfTransform.parent.gameObject.SetActive (false);
			}), 0.5f, false);

		}



		/// <summary>
		/// Needs IsGrounded, and a controllable hero also needs TimeBetweenJump seconds on the
		/// ground. TempDisableGroundedCheck keeps the ground overlap from re-grounding the hero for
		/// 0.2 s after takeoff. Upward velocity is set only when controllable.
		/// </summary>
		protected virtual void Jump ()
		{
			if (!IsGrounded)
				return;


			if (IsControllable && _groundedTime < TimeBetweenJump)
				return;
			
			TempDisableGroundedCheck = true;
			IsGrounded = false;
			_animator.SetTrigger ("Jump");

			if (IsControllable) {
				Vector2 velocity = selfRigid2D.velocity;
				velocity.y = JumpForce;
				selfRigid2D.velocity = velocity;
			}

			_runningDeltaTime = 0;
			_groundedTime = 0;
			PlayClip (JumpClip, true, false);
		}

		/// <summary>
		/// Picks the next Combo by priority and returns true when one was set. A pickup or a
		/// blocked chain step returns false.
		/// </summary>
		protected virtual bool Attack ()
		{
			if (IsGrounded) {
				if (HoldingWeapon != null && HoldingWeapon.WType == WeaponTypes.HeavyObjects) {
					Combo = 19;
					return true;
				}

				if (Speed > 0 && _runningDeltaTime >= TimeAllowRunningAttack) {
					Combo = 8;
					return true;
				}

				HeroControllerBase otherPlayerNear = null;
				// Any collider on layer 13 near the feet starts a pickup instead of an attack.
				int layerMask = (int)Layers.Human | (1 << 13);
				Collider2D[] overlayColliders = Physics2D.OverlapCircleAll (GroundChecker.position, GroundCheckRadius, layerMask);
				if (overlayColliders != null && overlayColliders.Length > 0) {
					for (int i = 0; i < overlayColliders.Length; i++) {
						Collider2D col = overlayColliders [i];
						if (col.gameObject.layer == 13) {
							PickItemUp (col.gameObject.tag, col.gameObject.name);
							return false;
						}
						if (col == Colliders [0] || col == Colliders [1]) {
							continue;
						}

						otherPlayerNear = col.transform.GetComponent<HeroControllerBase> ();

						break;
					}
				}

				// When nothing is at the feet, a zero-distance box cast at OtherPlayerDetector
				// looks for an opponent in front, skipping this hero's own colliders.
				if (!otherPlayerNear) {
					RaycastHit2D[] infos = Physics2D.BoxCastAll (OtherPlayerDetector.Position, OtherPlayerDetector.BoxSize, 0, Vector2.right * FacingDir, 0, (int)Layers.Human);
					if (infos != null && infos.Length > 0) {
						for (int i = 0; i < infos.Length; i++) {
							RaycastHit2D info = infos [i];
							Collider2D col = info.collider;
							if (col == Colliders [0] || col == Colliders [1]) {
								continue;
							}
							otherPlayerNear = info.transform.GetComponent<HeroControllerBase> ();
							break;
						}
					}
				}

				// A lying opponent gets Combo 7. A dizzy one that is not running or flying and
				// faces the same way gets Combo 6.
				if (otherPlayerNear) {
					if (otherPlayerNear.Lying) {
						Combo = 7;
						return true;
					} else if (otherPlayerNear.Dizzy && !otherPlayerNear.DizzyRun && !otherPlayerNear.Flying && otherPlayerNear.FacingDir == FacingDir) {
						Combo = 6;
						return true;
					}
				}

				// Later chain steps and non-heavy weapons each add 0.2 s to the gap; with
				// TimeBetweenCombo 0.2, Combo 4 while holding a melee weapon needs 0.6 s.
				float additionalTime = Combo >= 4 ? 0.2f : 0;

				if (HoldingWeapon != null) {
					if (HoldingWeapon.WType == WeaponTypes.ThrowableWeapons) {
						Combo = 14;
						return true;
					} else if (HoldingWeapon.WType != WeaponTypes.HeavyObjects) {
						additionalTime += 0.2f;
					}
				}

				if (Combo == 0 || _resetComboDeltaTime >= TimeBetweenCombo + additionalTime) {
					int nextCombo = Combo;
					if (HoldingWeapon && HoldingWeapon.WType == WeaponTypes.ShortWeapons) {
						nextCombo = 9;
					} else {
						nextCombo++;
						// Chain: 0 to 1, 1 to 2, 2 to 3, then 3 to a random 4 or 5 (the upper
						// bound is excluded). From 4 or 5, or any higher value, the next step
						// wraps to 1. A short weapon always gives 9.
						nextCombo = nextCombo == 4 ? UnityEngine.Random.Range (4, 6) : (nextCombo >= 4 ? 1 : nextCombo);
					}

					Combo = (byte)nextCombo;

					return true;
				}
			} else {
				// In the air: no weapon gives 15 when moving or 16 when still; melee or short
				// weapons give 18; heavy objects give 20; any other type gives 17.
				if (!HoldingWeapon) {
					if (Speed > 0) {
						Combo = 15;
					} else {
						Combo = 16;
					}
					return true;
				} else {
					if (HoldingWeapon.WType == WeaponTypes.MeleeWeapons || HoldingWeapon.WType == WeaponTypes.ShortWeapons) {
						Combo = 18;
					} else {
						if (HoldingWeapon.WType == WeaponTypes.HeavyObjects) {
							Combo = 20;
						} else {
							Combo = 17;
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The tag "HeavyObject" gives Combo 22, any other non-empty tag gives 21, and an empty tag
		/// leaves Combo alone. The name is stored either way for OnPickItem.
		/// </summary>
		protected virtual void PickItemUp (string itemTag, string itemName)
		{
			if (!string.IsNullOrEmpty (itemTag)) {
				if (itemTag == "HeavyObject") {
					Combo = 22;
				} else {
					Combo = 21;
				}
				UseWeapon = true;
			}
			_pickingObjectName = itemName;
		}

		/// <summary>
		/// Hides an active held weapon while the animator is in either of two tagged states.
		/// </summary>
		protected virtual void CheckWeapon ()
		{
			if (HoldingWeapon != null && HoldingWeapon.IsActive) {
				if (tagHash == -357476191 || tagHash == 854460859) {
					HoldingWeapon.SetActive (false);
				}
			}
		}

		protected virtual void CheckMovableAndGrounded ()
		{
			// Lying is recomputed every frame from the current state name, so the animator decides
			// it.
			Lying = nameHash == 582545214 || nameHash == -966236866;
			if (Lying) {
				_lyingDeltaTime += Time.deltaTime;
				if (_lyingDeltaTime >= MaxLyingTime && HP > 0) {
					_animator.Play ("GetUp");
				}
			}

			// Reaching a lying state ends the flight that BlownAway started.
			if (Flying && Lying) {
				Flying = false;
			}
			// Combos 1-14 block walking, combos above 14 (airborne attacks and pickups) allow it,
			// and two tagged states also block it.
			_moveable = !Flying && ((Combo == 0 || Combo > 14) && (tagHash != -1221006659) && (tagHash != 1120793263));
			if (IsControllable) {
				// Only controllable heroes run the ground overlap here.
				IsGrounded = !_tempDisableGroundedCheck && Physics2D.OverlapCircle (GroundChecker.position, GroundCheckRadius, 1 << 9);
				if (IsGrounded) {
					_groundedTime += Time.deltaTime;
				}

			}

			if (_tempDisableGroundedCheck) {
				_tempDisableGroundedCheckDeltaTime += Time.deltaTime;
				if (_tempDisableGroundedCheckDeltaTime >= 0.2f) {
					_tempDisableGroundedCheck = false;
				}
			}
		}

		/// <summary>
		/// Timed combos clear after TimeToResetCombo, plus 0.2 s with a non-heavy weapon.
		/// Otherwise, 6, 7 and combos above 20 are left for animation events to clear; 8, 15, 16,
		/// 18 and 20 wait until the hero is grounded and not running-attacking; all others clear on
		/// the next frame, after their Attack trigger has already fired.
		/// </summary>
		protected virtual void CheckCombo ()
		{
			if (_resetComboOverTime) {
				_resetComboDeltaTime += Time.deltaTime;

				float additionalTime = 0;

				if (HoldingWeapon != null && HoldingWeapon.WType != WeaponTypes.HeavyObjects) {
					additionalTime += 0.2f;
				}

				if (_resetComboDeltaTime >= TimeToResetCombo + additionalTime) {
					_resetComboOverTime = false;
					_resetComboDeltaTime = 0;
					Combo = 0;
				}
			} else {
				if (Combo != 6 && Combo != 7 && Combo <= 20) {
					if (Combo == 8 || Combo == 15 || Combo == 16 || Combo == 18 || Combo == 20) {
						if (IsGrounded && !RunningAttack) {
							Combo = 0;
						}
					} else {
						Combo = 0;
					}
				}

			}
		}

		protected virtual void CheckInput ()
		{
			if (IsControllable
				&& DXGameInput.Instance
				&& !Dead
				&& HP > 0) {
				// No input is read while flying, dizzy, or in one tagged state.
				if (Flying || Dizzy || DizzyRun || tagHash == 1120793263)
					return;
				if (_won) {
					Speed = 0;
					return;
				}
				float x = DXGameInput.GetAxis ();
				// Rounding snaps the axis to a step: 0.6 becomes 1, while 0.5 becomes 0 because
				// Mathf.Round sends halves to the even number.
				x = Mathf.Round (x);
				if (x == 0) {
					Speed = 0;
				} else {

					// When movement is blocked, Speed is 0, but turning below can still happen.
					Speed = (byte)(_moveable ? 1 : 0);

					bool canTurn = !Flying
				                   && !DizzyRun
				                   && (tagHash != -1221006659)
				                   && (tagHash != 1120793263)
					;

					if (canTurn) {
						if (x < 0) {
							FacingDir = -1;
						} else {
							FacingDir = 1;
						}
					}

					// In the air, a hit from the wall box cast (layers 0 and 9, distance 1)
					// cancels horizontal movement.
					if (Speed == 1 && !IsGrounded) {
						Vector2 wallOrigin = new Vector2 (Pivot.position.x + HorizonWallCheckOffset.x, Pivot.position.y + HorizonWallCheckOffset.y);
						bool hitSth = Physics2D.BoxCast (wallOrigin, HorizonWallCheckBoxSize, 0, Vector2.right * FacingDir, 1, 1 | (1 << 9));
						if (hitSth) {
							Speed = 0;
						}
					}
						
				}
				if (DXGameInput.GetButtonDown (ButtonName.Jump)) {
					Jump ();
				}

				if (DXGameInput.GetButtonDown (ButtonName.Action)) {
					Attack ();
				}
			}
		}

		/// <summary>
		/// Running time grows only while moving outside a running attack; Jump and every Combo
		/// change reset it. The running attack ends after RunningAttackDuration.
		/// </summary>
		protected virtual void CheckRunningAttack ()
		{
			if (!RunningAttack && Speed > 0) {
				_runningDeltaTime += Time.deltaTime;
			}

			if (RunningAttack) {
				_runningAttackDeltaTime += Time.deltaTime;
				if (_runningAttackDeltaTime >= RunningAttackDuration) {
					Combo = 0;
					RunningAttack = false;
				}
				if (_runningAttackDamage) {
					RaycastHit2D info = Physics2D.BoxCast (KneeDetector.Position, KneeDetector.BoxSize, 0, Vector2.right * FacingDir, 0, (int)Layers.Human);
					InflictDamage (info.transform);
				}
			}
		}

		/// <summary>
		/// While a jump kick is active, the kick box is checked every frame until landing or
		/// OnJumpKickEnded.
		/// </summary>
		protected virtual void CheckJumpKick ()
		{
			if (_jumpKicking) {
				if (IsGrounded) {
					_jumpKicking = false;
				} else {
					RaycastHit2D info = Physics2D.BoxCast (JumpKickDetector.Position, JumpKickDetector.BoxSize, 0, Vector2.right * FacingDir, 0, (int)Layers.Human);
					InflictDamage (info.transform);
				}
			}
		}



		/// <summary>
		/// Because any change to HitReceived restarts the timer, the count drops to zero one second
		/// after the last hit.
		/// </summary>
		protected virtual void ProgressResetHitReceived ()
		{
			if (HitReceived > 0) {
				_resetHitReceivedDeltaTime += Time.deltaTime;
				if (_resetHitReceivedDeltaTime >= 1) {
					HitReceived = 0;
					_resetHitReceivedDeltaTime = 0;
				}
			}
		}

		/// <summary>
		/// Plain dizziness ends after TimeRecoverFromDizzy. When a dizzy run ends, _dizzy is
		/// cleared first so that setting Dizzy to true counts as a change and sends a fresh
		/// notification, which restarts the dizzy timer.
		/// </summary>
		protected virtual void ProgressResetDizzy ()
		{
			if (Dizzy && !DizzyRun) {
				_resetDizzyDeltaTime += Time.deltaTime;
				if (_resetDizzyDeltaTime >= TimeRecoverFromDizzy) {
					Dizzy = false;
				}
			} else if (DizzyRun) {
				_resetDizzyDeltaTime += Time.deltaTime;
				if (_resetDizzyDeltaTime >= RunningDizzyDuration) {
					HitReceived = 0;
					DizzyRun = false;
					_dizzy = false;
					Dizzy = true;
				}
			}
		}

		protected virtual void DropHoldingObject ()
		{
			if (HoldingWeapon != null) {
				HoldingWeapon.Drop ();
				HoldingWeapon = null;
			}
		}

		protected virtual void KFB ()
		{
			DizzyRun = true;
		}

		/// <summary>
		/// A standing hit drops any held weapon and raises the hit count; a lying hero only replays
		/// the hurt trigger.
		/// </summary>
		protected virtual void GND ()
		{
			DropHoldingObject ();
			if (!Lying) {
				HitReceived += 1;
			} else {
				_animator.SetTrigger ("Hurt");
			}
		}

		/// <summary>
		/// Ignored once dead. Sets TempDisableGroundedCheck before Flying so the ground check can't
		/// land the hero at once; only a controllable hero gets the launch velocity.
		/// </summary>
		protected virtual void BlownAway (int direction)
		{
			if (Dead)
				return;
			DropHoldingObject ();
			PlayClip (Combo2HitClip, false, false);
			TempDisableGroundedCheck = true;
			Flying = true;
			Dizzy = false;
			DizzyRun = false;
			Speed = 0;
			if (IsControllable)
				selfRigid2D.velocity = new Vector2 (BlownForce.x * direction, BlownForce.y);
		}

		/// <summary>
		/// A non-controllable target only records who hit it. Damage is 3 while flying or on the
		/// KFB path. A dizzy target hit with Combo 6 or 0 starts a dizzy run, and any other combo
		/// blows it away for 6. A non-dizzy target is blown away for 6 when dizzy-running, airborne
		/// or hit by combo 4, 5, 8 or 15-17; otherwise it takes 4 and staggers.
		/// </summary>
		protected virtual void ReceiveDamage (HeroControllerBase otherPlayer)
		{
			if (!IsControllable
				|| Dead
				|| HP <= 0) {
				if (!IsControllable) {
					LastDamageDealer = otherPlayer.PID;
				}
				return;
			}
			LastDamageDealer = otherPlayer.PID;
			short damage = 3;
			if (!Flying) {
				int combo = otherPlayer.Combo;
				if (Dizzy) {
					if (combo == 6 || combo == 0) {
						KFB ();
					} else {
						damage = 6;
						BlownAway (otherPlayer.FacingDir);
					}
				} else {
					if (DizzyRun || !IsGrounded || combo == 4 || combo == 5 || combo == 8 || (combo >= 15 && combo <= 17)) {
						damage = 6;
						BlownAway (otherPlayer.FacingDir);
					} else {
						damage = 4;
						GND ();
					}
				}
			}
			ReduceHealth (damage);
		}

		public virtual void AffectedByNegativeBuffOf (HeroControllerBase hc)
		{
			
		}

		/// <summary>
		/// The damage is the weapon's own. A hard hit, or a loose weapon that is not a throwable,
		/// always blows the target away. Otherwise a non-flying target is blown away when dizzy,
		/// airborne or hit by holder combo 4, 5 or 18, unless lying, and otherwise staggers.
		/// </summary>
		public virtual void ReceiveDamage (WeaponBase weapon, bool hitHard = false)
		{
			if (!IsControllable
			    || Dead
			    || HP <= 0) {
				if (!IsControllable && weapon.LastUser) {
					LastDamageDealer = weapon.LastUser.PID;
				}
				return;
			}

			if (weapon.LastUser) {
				LastDamageDealer = weapon.LastUser.PID;
			}

			short damage = weapon.Damage;

			if (!hitHard && (weapon.Holder || weapon.WType == WeaponTypes.ThrowableWeapons)) {
				if (!Flying) {
					int combo = weapon.Holder ? weapon.Holder.Combo : 0;
					if (!Lying && (Dizzy || DizzyRun || !IsGrounded || combo == 4 || combo == 5 || combo == 18)) {
						BlownAway (weapon.Direction);
					} else {
						GND ();
					}
				}
			} else {
				BlownAway (weapon.Direction);
			}


			ReduceHealth (damage);
		}

		/// <summary>
		/// Always blows the hero away, in the direction the danger object gives for this hero.
		/// </summary>
		public virtual void ReceiveDamage (DangerObject dangerObject)
		{
			if (!IsControllable
				|| Dead
				|| HP <= 0) {
				return;
			}
			short damage = dangerObject.Damage;
			BlownAway (dangerObject.GetDirection (this));

			ReduceHealth (damage);
		}

		/// <summary>
		/// _won makes CheckInput keep Speed at 0 until ResetCharacterState clears it.
		/// </summary>
		public virtual void Win ()
		{
			_won = true;
			Speed = 0;
			_animator.SetBool ("Win", true);
			DropHoldingObject ();
		}

		/// <summary>
		/// Plain subtraction with no clamp, so HP can go below zero.
		/// </summary>
		protected virtual void ReduceHealth (short damage)
		{
			HP -= damage;
		}

		protected virtual void ShakeIfPossible ()
		{
			if (IsControllable && HP > 0) {
				MultiplayerManager.Instance.GameCamera.CamShake.Shake ();
			}
		}


		/// <summary>
		/// Shakes the camera for any hit on another living hero, but calls the victim's
		/// ReceiveDamage only when this hero is not controllable. A controllable hero hitting
		/// anything but itself with Combo 6 adds one step to a Play Games achievement that is not
		/// yet unlocked.
		/// </summary>
		protected virtual void InflictDamage (Transform victim)
		{
			if (victim) {
				HeroControllerBase otherPlayer = victim.GetComponent<HeroControllerBase> ();

				if (otherPlayer && otherPlayer.HP > 0 && otherPlayer != this) {
					ShakeIfPossible ();
					if (!IsControllable) {
						otherPlayer.ReceiveDamage (this);
					}
				}

				if (IsControllable) {
					if (otherPlayer != this && Combo == 6) {
						var serv = PlayGamesPlatform.Instance;
						string id = "ACHIEVEMENT_ID_PLACEHOLDER";
						if (!serv.GetAchievement (id).IsUnlocked)
							serv.IncrementAchievement (id, 1, null);	
					}
				}
			}
		}

		/// <summary>
		/// Animation event: zero-distance box cast at the punch detector, damaging the first
		/// Human-layer hit.
		/// </summary>
		public virtual void OnPunchDamageCheck ()
		{
			RaycastHit2D info = Physics2D.BoxCast (PunchDetector.Position, PunchDetector.BoxSize, 0, Vector2.right * FacingDir, 0, (int)Layers.Human);
			InflictDamage (info.transform);
		}

		/// <summary>
		/// For Combo 15 this only starts the continuous jump-kick check; for other combos it checks
		/// once, and a Combo 6 finisher is cleared here because CheckCombo leaves 6 alone.
		/// </summary>
		public virtual void OnKickDamageCheck ()
		{
			if (Combo == 15) {
				_jumpKicking = true;
			} else {
				RaycastHit2D info = Physics2D.BoxCast (KickDetector.Position, KickDetector.BoxSize, 0, Vector2.right * FacingDir, 0, (int)Layers.Human);
				InflictDamage (info.transform);
				if (Combo == 6) {
					Combo = 0;
				}
			}

		}

		public virtual void OnJumpKickEnded ()
		{
			_jumpKicking = false;
		}

		public virtual void OnGroundPoundStart ()
		{
			
		}

		/// <summary>
		/// Damages every Human-layer collider within radius 2 of the feet, then clears the combo;
		/// InflictDamage ignores this hero's own colliders.
		/// </summary>
		public virtual void OnGroundPound ()
		{
			Collider2D[] infos = Physics2D.OverlapCircleAll (GroundChecker.position, 2, (int)Layers.Human);
			if (infos != null && infos.Length > 0) {
				for (int i = 0; i < infos.Length; i++) {
					Collider2D info = infos [i];
					InflictDamage (info.transform);
				}
			}
			Combo = 0;
		}

		public virtual void OnCoughBloodStart ()
		{

		}

		/// <summary>
		/// Toggled, so paired events at the start and end of the animation open and close the
		/// damage window.
		/// </summary>
		public virtual void OnRunningAttackDamageCheck ()
		{
			_runningAttackDamage = !_runningAttackDamage;
		}

		/// <summary>
		/// Releases the weapon after Use so the thrown object no longer counts as held.
		/// </summary>
		public virtual void OnThrowHeavyObject ()
		{
			if (HoldingWeapon) {
				HoldingWeapon.Use ();
				HoldingWeapon = null;
			}
		}

		public virtual void OnThrowWeapon ()
		{
			if (HoldingWeapon) {
				HoldingWeapon.Use ();
				HoldingWeapon = null;
			}
		}

		public virtual void OnWeaponDamageCheck ()
		{
			if (HoldingWeapon) {
				HoldingWeapon.Use ();
			}
		}

		public virtual void OnShortWeaponDamageCheck ()
		{
			if (HoldingWeapon) {
				HoldingWeapon.Use ();
			}
		}

		/// <summary>
		/// Takes the named weapon from any other holder, drops this hero's current one, then holds
		/// it. Combos 21 and 22 are cleared here whether or not anything was found.
		/// </summary>
		public virtual void OnPickItem ()
		{
			GameObject item = GameObject.Find (_pickingObjectName);
			if (item) {
				WeaponBase weapon = item.GetComponent<WeaponBase> ();
				if (weapon && weapon != HoldingWeapon) {
					if (weapon.Holder)
						weapon.Holder.DropHoldingObject ();
					DropHoldingObject ();
					weapon.PickUpBy (this);

					HoldingWeapon = weapon;
				}
			}

			if (Combo > 20) {
				Combo = 0;
			}
		}
	}
}
