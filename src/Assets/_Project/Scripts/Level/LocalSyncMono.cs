/*
 * Sync(offset) holds offset in _offset for one Sync() call, then zeroes it.
 */
using UnityEngine;

namespace IXTEVIO.Models
{
	public abstract class LocalSyncMono : ModifiedMono
	{
		protected float _offset;

		public abstract void Sync();
		public virtual void Sync(float offset)
		{
			_offset = offset;
			this.Sync();
			_offset = 0f;
		}
	}
}
