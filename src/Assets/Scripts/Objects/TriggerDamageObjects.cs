using UnityEngine;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
    // Damages the hero that enters it while AllowDamage is on; a one-shot object is spent once it hurt someone
    public class TriggerDamageObjects : DangerObject
    {
        public bool AllowDamage = true;

        private bool _spent;

        public override void ActivateDamage()
        {
            if (OneShot)
            {
                _spent = true;
            }
        }

        protected override void OnTriggerEnter2D(Collider2D other)
        {
            if (!AllowDamage || _spent)
            {
                return;
            }

            var hero = other.GetComponent<HeroControllerBase>();
            if (hero && hero.HP > 0)
            {
                hero.ReceiveDamage(this);
                ActivateDamage();
            }
        }
    }
}
