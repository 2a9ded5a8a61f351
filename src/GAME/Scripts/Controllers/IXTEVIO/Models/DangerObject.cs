/*
 * Base for hazards whose subclasses define ActivateDamage, run when a 2D trigger is entered, once
 * or on every entry depending on OneShot.
 */
using UnityEngine;
using IXTEVIO.Enums;

namespace IXTEVIO.Models
{
    public abstract class DangerObject : ModifiedMono
    {
        [Tooltip("If this field is true then danger object can only trigger once. Else danger object will inflict damage every time player touch them")]
        public bool OneShot = true;
        public NegativeBuffs NegativeBuff;
        public short Damage;

        private bool _activated;

        public abstract void ActivateDamage();

        public int GetDirection(HeroControllerBase damageReceiver)
        {
            float myPosX = selfTransform.position.x;
            float theirPosX = damageReceiver.selfTransform.position.x;

            float offsetPos = myPosX - theirPosX;

            // Returns 1 when the receiver is to the right, else -1; equal x gives -1.
            return offsetPos < 0 ? 1 : -1;
        }

        protected virtual void Start()
        {
        }

		protected virtual void OnTriggerEnter2D(Collider2D other)
		{
			if (!_activated)
			{
				ActivateDamage();
				// Stays false when OneShot is off, so every later entry triggers again.
				_activated = OneShot;
			}
		}
    }
}
