/*
 * When a grounded hero on layer 8 enters this trigger, its vertical velocity is set to -5 and its
 * horizontal speed is kept.
 */
using UnityEngine;
using IXTEVIO.Models;

public class Stair : MonoBehaviour 
{
	void OnTriggerEnter2D (Collider2D other)
	{
		if (other.gameObject.layer == 8)
		{
			HeroControllerBase hc = other.GetComponent<HeroControllerBase>();

			if (hc && hc.IsGrounded)
			{
				var rigid = hc.selfRigid2D;
				rigid.velocity = new Vector2(rigid.velocity.x, -5);
			}
		}
	}
}
