/*
 * A throwable physics object carried by a hero. PickUpBy makes it ignore the holder's colliders,
 * and Use drops and launches it in the holder's facing direction on the active layer, restoring
 * those collisions after a short delay. While it moves fast enough it damages players it strikes,
 * then breaks or stops. Once it slows, it moves to a layer where ground and player hits are no
 * longer handled. Network state messages can overwrite its position and velocity.
 */
using UnityEngine;
using IXTEVIO.Enums;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
	public class HeavyObject : WeaponBase
	{
		const int PlayerLayer = 8;
		const int GroundLayer = 9;
		const int ActivePlayerLayer = 10;
		const int IgnoreTouchGroundLayer = 13;
		const int HeavyObjectStateId = -4;
		const string ObjectNameKey = "o";
		/// <summary>
		/// This is compared with squared velocity, so the cut-off speed is the square root of 5,
		/// about 2.24 units per second.
		/// </summary>
		const float MinimumExplodeSqrSpeed = 5f;

		Collider2D[] _ignoreCollisionColliders;
		public GameObject BrokeParticle;
		public Vector2 ThrowForce;
		public AudioClip ImpactSFX;
		protected bool _throw;
		public bool Breakable = true;
		protected float _delayCheckCollision = 0.1f;
		
		public override void Use()
		{
			SetActive(true);
			Direction = Holder.FacingDir;
			Drop();
			_throw = true;
			gameObject.layer = ActivePlayerLayer;

				// The horizontal force is mirrored by Direction, which is the holder's facing.
				selfRigid2D.velocity = new Vector2(Direction * ThrowForce.x,ThrowForce.y);
			
			// Collisions with the holder come back only after _delayCheckCollision seconds, so the
			// object does not hit the thrower as it leaves.
			AddDelayCallback(() =>
				{
					SetIgnoreCollision(false);
				},_delayCheckCollision,false);
		}
		
		public override void PickUpBy(HeroControllerBase holder)
		{
			
			// Collisions with a previous holder are restored before the new holder's colliders
			// replace the list.
			if (_ignoreCollisionColliders != null)
			{
				SetIgnoreCollision(false);
			}
			
			_ignoreCollisionColliders = holder.Colliders;
			SetIgnoreCollision(true);

			base.PickUpBy(holder);
		}
		
		private void SetIgnoreCollision(bool ignore)
		{
			// Needs _ignoreCollisionColliders, which PickUpBy sets and which is null before the
			// first pickup.
			foreach (var collider in _ignoreCollisionColliders)
			{
				Physics2D.IgnoreCollision(collider, selfCollider2D, ignore);
			}
		}
		
		/// <summary>
		/// Start this instance by calling base method and add custom method.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			WType = WeaponTypes.HeavyObjects;
		}
		
		protected virtual void RTMListener_OnNewMessageReceived(bool reliable, string senderId, GameState state)
		{
			// Only states with id -4 whose "o" entry equals this object's name are applied. All
			// other messages are ignored.
			if (state.Id == HeavyObjectStateId)
			{
				// o = object name
				string obj = state[ObjectNameKey].ToString();
				
				if (obj == name)
				{
					// updates position & velocity only
					selfTransform.position = state.Position;
					selfRigid2D.velocity = state.Velocity;
				}
			}
		}
		
		protected virtual void CustomUpdate()
		{
			if (gameObject.layer == ActivePlayerLayer)
			{
				float sqrSpeed = selfRigid2D.velocity.sqrMagnitude;
				
				// A thrown object that slows below the threshold leaves the active layer and stops
				// counting as thrown.
				if (sqrSpeed < MinimumExplodeSqrSpeed)
				{
					gameObject.layer = IgnoreTouchGroundLayer;
					_throw = false;
				}
			}
		}

		protected override void Update()
		{
			base.Update();
			
			CustomUpdate();
		}
		
		/// <summary>
		/// Raises when this object hit the player.
		/// </summary>
		/// <param name="player">Player.</param>
		protected virtual void OnHitPlayer(HeroControllerBase player)
		{
			if (player)
			{
				player.ReceiveDamage(this, false);
			}
			
			// Breakable objects break on a hit. Others only lose their velocity and can hit again.
			if (Breakable)
			{
				Break();
			}
			else
			{
				Stop();
			}
		}
		
		/// <summary>
		/// Stop this instance.
		/// </summary>
		protected void Stop()
		{
			selfRigid2D.velocity = Vector2.zero;
		}

		public override void Break()
		{
			GetComponent<Renderer>().enabled = false;
			
			selfRigid2D.gravityScale = 0;
			selfRigid2D.constraints = RigidbodyConstraints2D.FreezeAll;
			selfRigid2D.Sleep();
			
			selfCollider2D.enabled = false;
			
			if (BrokeParticle)
			{
				// Detaching the particle lets it keep playing after this object is destroyed 3
				// seconds later.
				BrokeParticle.transform.parent = null;
				BrokeParticle.gameObject.SetActive(true);
			}
			
			if (ImpactSFX)
			{
				Audio.clip = ImpactSFX;
				Audio.Play();
			}
			
			Destroy(gameObject, 3f);
		}
		
		/// <summary>
		/// Raises the collision enter2 d event.
		/// </summary>
		/// <param name="collision">Collision.</param>
		protected virtual void OnCollisionEnter2D(Collision2D collision)
		{
			// Non-breakable objects hurt players on any fast contact until they reach the ignore
			// layer. Breakable ones hurt only while thrown, and one that touches ground while not
			// thrown moves to the ignore layer.
			if (!Breakable)
			{
				if (gameObject.layer == IgnoreTouchGroundLayer)
				{
					return;
				}
				
				if (collision.gameObject.layer == PlayerLayer)
				{
					float sqrSpeed = selfRigid2D.velocity.sqrMagnitude;
					
					if (sqrSpeed >= MinimumExplodeSqrSpeed)
					{
						var hero = collision.gameObject.GetComponent<HeroControllerBase>();
						OnHitPlayer(hero);
						
						if (ImpactSFX)
						{
							Audio.clip = ImpactSFX;
							Audio.Play();
						}					
					}
				}
			}
			else
			{
				if (!_throw && collision.gameObject.layer == GroundLayer)
				{
					gameObject.layer = IgnoreTouchGroundLayer;
					return;
				}
				
				if (_throw && collision.gameObject.layer == PlayerLayer)
				{
					float sqrSpeed = selfRigid2D.velocity.sqrMagnitude;
					
					if (sqrSpeed >= MinimumExplodeSqrSpeed)
					{
						var hero = collision.gameObject.GetComponent<HeroControllerBase>();
						OnHitPlayer(hero);
					}
				}
			}
		}
	}
}
