/*
 * Base for pickable weapons: PickUpBy parents the weapon to one of the holder's placement points
 * chosen by WType, and LateUpdate pins it there each frame. Drop returns it to free physics. Use
 * toggles the active state, which also switches the collider, and TransportForce, when nonzero,
 * overrides horizontal velocity.
 */
using UnityEngine;
using IXTEVIO.Controllers;
using IXTEVIO.Enums;

namespace IXTEVIO.Models
{
    [RequireComponent(typeof(Rigidbody2D))]
    public abstract class WeaponBase : TransportableObjects
    {
        public short Damage = 10;
        public float MaxSoundDistance = 25f;
        public WeaponTypes WType { get; protected set; }
        public NegativeBuffs NegativeBuff;

        private int _lastDirection = 0;
        /// <summary>
        /// While the weapon is held, follows the holder's facing and remembers it, so the last
        /// facing remains after a drop.
        /// </summary>
        public int Direction
        {
            get
            {
                if (Holder)
                {
                    _lastDirection = Holder.FacingDir;
                }
                return _lastDirection;
            }
            set
            {
                _lastDirection = value;
            }
        }

        private AudioSource _audio;
        public AudioSource Audio
        {
            get
            {
                // Created on first access as a 3D source with linear falloff to silence at
                // MaxSoundDistance, at the "sfx" volume from PlayerPrefs (default 1).
                if (!_audio)
                {
                    _audio = gameObject.AddComponent<AudioSource>();
                    _audio.spatialBlend = 1.0f;
                    _audio.rolloffMode = AudioRolloffMode.Linear;
                    _audio.minDistance = 0f;
                    _audio.maxDistance = MaxSoundDistance;
                    _audio.playOnAwake = false;
                    _audio.volume = PlayerPrefs.GetFloat("sfx", 1f);
                }
                return _audio;
            }
        }

        public HeroControllerBase Holder { get; protected set; }
        public FighterController LastUser { get; protected set; }

        public bool IsActive { get; protected set; }

        protected Transform _boundedTransform;

        #region MonoBehaviour methods.

        private Vector3 _originScale,
                       _newScale;
        private CullableGameObject _culler;
        protected SortLayerHelper _layerSorter;

        protected virtual void Start()
        {
            _originScale = selfTransform.localScale;
            _culler = GetComponent<CullableGameObject>();
            // Touching Audio here creates the source at startup rather than on the first sound.
            Audio.loop = false;
            _layerSorter = gameObject.AddComponent<SortLayerHelper>();
        }

        public virtual void Use()
        {
            // Toggles, so two calls return to the starting state.
            SetActive(!IsActive);
        }

        public virtual void Use2()
        {
            Use();
        }

        public virtual void Break()
        {
            // Stops CameraCulling from hiding the weapon once it is broken.
            if (_culler)
            {
                _culler.EnableCulling = false;
            }
        }

        #endregion


        #region Helper methods.

        public virtual void SetActive(bool value)
        {
            IsActive = value;
            selfCollider2D.enabled = value;
        }

        public virtual void PickUpBy(HeroControllerBase holder)
        {
            IsActive = false;
            Holder = holder;
            // holder must be a FighterController; otherwise this cast throws.
            LastUser = (FighterController)holder;
            selfRigid2D.gravityScale = 0;
            gameObject.layer = 10;
            if (WType == WeaponTypes.MeleeWeapons)
            {
                _boundedTransform = holder.MeleeWeaponPlacement;
            }
            else if (WType == WeaponTypes.HeavyObjects)
            {
                _boundedTransform = holder.HeavyObjectPlacement;
            }
            else if (WType == WeaponTypes.ThrowableWeapons)
            {
                _boundedTransform = holder.ThrowableWeaponPlacement;
            }
            else
            {
                // Any other weapon type uses the short-weapon point.
                _boundedTransform = holder.ShortWeaponPlacement;
            }
            selfTransform.rotation = Quaternion.identity;
            selfTransform.parent = _boundedTransform;
            // The collider is a disabled trigger while held, so it does not collide with the
            // holder; SetActive enables it again.
            selfCollider2D.isTrigger = true;
            selfCollider2D.enabled = false;
            TransportForce = 0;
            // The two steps cancel out to the current localScale, with x and y made positive: (-2,
            // 1.5, 1) becomes (2, 1.5, 1). LateUpdate applies this scale every frame.
            _newScale = _originScale - selfTransform.localScale;
            _newScale = _originScale - _newScale;
            _newScale.x = Mathf.Abs(_newScale.x);
            _newScale.y = Mathf.Abs(_newScale.y);

            if (_layerSorter)
            {
                // Moves the weapon into its holder's sorting layer so it draws with that
                // character.
                _layerSorter.LayerName = "Character-" + holder.OrderId;
                _layerSorter.ApplyLayerName();
            }
        }

        public virtual void Drop()
        {
            Holder = null;
            selfTransform.parent = null;
            _boundedTransform = null;
            IsActive = false;
            selfCollider2D.isTrigger = false;
            selfCollider2D.enabled = true;
            selfRigid2D.gravityScale = 1;
            gameObject.layer = 13;
            // Restores the scale captured in Start, which LateUpdate's held scale had replaced.
            selfTransform.localScale = _originScale;
            TransportForce = 0;
        }

        protected virtual void LateUpdate()
        {
            if (_boundedTransform)
            {
                // Resetting the local transform each frame keeps the weapon on the placement point
                // as the holder moves and animates.
                selfTransform.localPosition = Vector2.zero;
                selfTransform.localRotation = Quaternion.identity;
                selfTransform.localScale = _newScale;
            }
            // While nonzero, this replaces the horizontal velocity every frame and keeps the
            // vertical one; pickup and drop reset it to 0.
            if (TransportForce != 0)
            {
                Vector2 velocity = selfRigid2D.velocity;
                velocity.x = TransportForce;
                selfRigid2D.velocity = velocity;
            }
        }

        #endregion
    }
}
