/*
 * Explodes on any 2D collision, but only once the inherited _throw flag is set.
 */
using UnityEngine;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
    public class Bomb : ExplosiveHeavyObject 
    {
        protected override void OnCollisionEnter2D(Collision2D collision)
        {
            if (this._throw)
                this.Explode ();
        }
    }
}
