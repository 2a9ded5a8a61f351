using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace IXTEVIO.Models
{
	/// <summary>
	/// Base class that caches component lookups and runs its own list of IEnumerator routines from
	/// Update, separate from Unity's coroutine scheduler.
	/// </summary>
	public abstract class ModifiedMono : MonoBehaviour
	{
		private Transform _transform;
		private Rigidbody2D _rigidbody;
		private Collider2D _collider;
		private Renderer _renderer;
		private List<IEnumerator> _runningRoutines;

		/// <summary>
		/// Copy of component Transform.
		/// </summary>
		/// <value>The (copy of) Transform component.</value>
		public Transform selfTransform
		{
			get
			{
				// Unity's overloaded == makes a destroyed component compare equal to null, so the
				// lookup runs again. If the component is absent, GetComponent runs on every
				// access.
				if (_transform == null)
				{
					_transform = GetComponent<Transform>();
				}

				return _transform;
			}
		}

		/// <summary>
		/// Copy of Rigidbody2D component.
		/// </summary>
		/// <value>The (copy of) Rigidbody2D component.</value>
		public Rigidbody2D selfRigid2D
		{
			get
			{
				if (_rigidbody == null)
				{
					_rigidbody = GetComponent<Rigidbody2D>();
				}

				return _rigidbody;
			}
		}

		/// <summary>
		/// Copy of Collider2D component.
		/// </summary>
		/// <value>The (copy of) Collider2D component.</value>
		public Collider2D selfCollider2D
		{
			get
			{
				if (_collider == null)
				{
					_collider = GetComponent<Collider2D>();
				}

				return _collider;
			}
		}

		/// <summary>
		/// Copy of Renderer component.
		/// </summary>
		/// <value>The (copy of) Renderer component.</value>
		public Renderer selfRenderer
		{
			get
			{
				if (_renderer == null)
				{
					_renderer = GetComponent<Renderer>();
				}

				return _renderer;
			}
		}

		private IEnumerator _delayCallbackRoutine(Callback callback, float delay, bool useUnscaledTime = false)
		{
			if (callback != null)
			{
				float t = delay;
				// A delay of 0 or less skips the wait, so the callback runs on the first step.
				// Otherwise it runs on the first frame after the summed frame times reach the
				// delay.
				while (t > 0f)
				{
					t -= (useUnscaledTime) ? RealTime.deltaTime : Time.deltaTime;
					yield return null;
				}

				callback();
			}
			else
			{
				// With a null callback the routine yields once and is removed on the following
				// step.
				yield return 0;
			}
		}

		public void AddDelayCallback(Callback callback, float delay, bool useUnscaledTime = false)
		{
			if (_runningRoutines == null)
			{
				_runningRoutines = new List<IEnumerator>();
			}

			_runningRoutines.Add(_delayCallbackRoutine(callback, delay, useUnscaledTime));
		}

		public void AddRoutine(IEnumerator routine)
		{
			if (_runningRoutines == null)
			{
				_runningRoutines = new List<IEnumerator>();
			}

			_runningRoutines.Add(routine);
		}

		public void StopAllRoutines()
		{
			if (_runningRoutines != null && _runningRoutines.Count > 0)
			{
				for (int r = 0; r < _runningRoutines.Count; r++)
				{
					// Entries are nulled rather than removed, so the list length stays fixed even
					// if this is called from inside a routine. Update drops the nulled entries.
					_runningRoutines[r] = null;
				}
			}
		}

		/// <summary>
		/// Manages the awaiting coroutines and updates necessary properties.
		/// IMPORTANT: When overridding, call base.Update() at the end,
		///    otherwise delayed callbacks won't function.
		/// </summary>
		protected virtual void Update()
		{
			if (_runningRoutines != null && _runningRoutines.Count != 0)
			{
				// Iterates backwards so RemoveAt never shifts an entry that has not been visited
				// yet. Routines added during the loop are first stepped next frame.
				for (int i = _runningRoutines.Count - 1; i >= 0; i--)
				{
					IEnumerator coroutine = _runningRoutines[i];
					// Each routine advances exactly one step per frame. Yielded values are
					// ignored, so yielding WaitForSeconds or another IEnumerator does not wait.
					if (coroutine == null || !coroutine.MoveNext()) // if invalid or has ended
					{
						_runningRoutines.RemoveAt(i);
					}
				}
			}
		}
	}
}
