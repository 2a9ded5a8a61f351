/*
 * Sync turns on the animator and plays the sound; animation events then enable FlatterLeg damage
 * as the leg falls and disable it as the leg rises.
 */
using UnityEngine;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
	public class FlatterMachine : LocalSyncMono 
	{
		public Animator animator;
		public TriggerDamageObjects FlatterLeg;
		public AudioSource Audio;

        public override void Sync()
        {
			animator.enabled = true;
        	Audio.Play ();
        }

		//Called from anim
		public void OnLegFallAnimation ()
		{
			FlatterLeg.AllowDamage = true;
		}

		public void OnLegUpAnimation ()
		{
			FlatterLeg.AllowDamage = false;
		}
	}
}
