/*
 * A HeavyObject whose Break explodes it: it plays its break effect and sound, goes invisible and
 * inert, and damages every HeroControllerBase found within ExplosionRadius on the Human layer.
 */
using IXTEVIO.Views;
using UnityEngine;

namespace IXTEVIO.Models
{
    public abstract class ExplosiveHeavyObject : HeavyObject
    {
        public float ExplosionRadius;
		public float MaxExplosionSoundDistance = 120;

        public override void Break()
        {
            Explode();
        }

        public virtual void Explode()
        {
            if (BrokeParticle)
            {
                // Detaching the particle keeps it alive when this object is destroyed.
                BrokeParticle.transform.parent = null;
                BrokeParticle.SetActive(true);
            }

            if (ImpactSFX)
            {
                Audio.loop = false;
                Audio.clip = ImpactSFX;
				Audio.maxDistance = MaxExplosionSoundDistance;
                Audio.Play();
            }

            // Hiding, freezing and disabling the collider make the object inert while the sound
            // plays; the object itself is destroyed three seconds later.
            GetComponent<Renderer>().enabled = false;
            selfRigid2D.constraints = RigidbodyConstraints2D.FreezeAll;
            selfCollider2D.enabled = false;

            Collider2D[] colliders = Physics2D.OverlapCircleAll(selfTransform.position, ExplosionRadius, (int)Layers.Human);

            if (colliders != null && colliders.Length > 0)
            {
                foreach (var col in colliders)
                {
                    var humanoid = col.GetComponent<HeroControllerBase>();
                    if (humanoid)
                    {
                        humanoid.ReceiveDamage(this, true);
                    }
                }
            }

            Destroy(gameObject, 3);
        }


    }
}
