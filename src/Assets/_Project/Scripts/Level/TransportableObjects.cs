/*
 * Abstract ModifiedMono base that adds only a settable TransportForce value.
 */
using UnityEngine;

namespace IXTEVIO.Models
{
	public abstract class TransportableObjects : ModifiedMono
	{
		public float TransportForce { get; set; }
	}
}
