/*
 * Trigger pad that launches heroes: on contact, a controllable HeroControllerBase gets its
 * vertical velocity set to PushForce while keeping its horizontal speed. The pad plays its Boing
 * animation for any hero, controllable or not.
 */
using UnityEngine;
using IXTEVIO.Models;

public class Jumper : MonoBehaviour {

    #region Properties

        #endregion

    //**********************//
    #region Methods

    private void Start()
        {
            _animator = GetComponent<Animator>();
        }

    private void OnTriggerEnter2D(Collider2D other)
    {
        HeroControllerBase hero = other.GetComponent<HeroControllerBase>();
        if (hero)
        {
            if (hero.IsControllable)
            {
                Vector2 v = hero.selfRigid2D.velocity;
                // Replaces the vertical speed instead of adding to it, so the launch is the same
                // whether the hero was falling or rising.
                v.y = PushForce;
                
                hero.selfRigid2D.velocity = v;
            }

            _animator.Play("Boing");
        }
    }

    #endregion
    //**********************//

    private Animator _animator;
    public float PushForce = 15;
}
