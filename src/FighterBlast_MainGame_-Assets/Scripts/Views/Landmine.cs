/*
 * Explodes only once. ActivateDamage returns at once when the collider is already disabled.
 * Otherwise it hides the mine, shows the effect and damages every hero with HP above zero on layer
 * 8 within DamageRadius. It is destroyed later only if an effect is set.
 */
using UnityEngine;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
	public class Landmine : DangerObject
	{
		const int AlivePlayerLayer = 8;

		public GameObject ExplosionEffect;
		public float TimeToLiveAfterTriggered = 3f;
		public float DamageRadius = 2f;
		
		public override void ActivateDamage()
		{
			if (!selfCollider2D.enabled)
				return;
			selfCollider2D.enabled = selfRenderer.enabled = false;

			if (ExplosionEffect)
			{
				ExplosionEffect.SetActive(true);
				Destroy(gameObject, TimeToLiveAfterTriggered);
			}

			var colliders = Physics2D.OverlapCircleAll(selfTransform.position, DamageRadius, 1 << AlivePlayerLayer);
			if (colliders != null)
			{
				foreach (var cur in colliders)
				{
					var unit = cur.GetComponent<HeroControllerBase>();
					if (unit && unit.HP > 0)
					{
						unit.ReceiveDamage(this);
					}
				}
			}
		}
	}
}
