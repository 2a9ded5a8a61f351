// Stand-in for Thinksquirrel's Camera Shake (Thinksquirrel.CShake.CameraShake): a short random shake of the camera it sits on
using System.Collections;
using UnityEngine;

namespace Thinksquirrel.CShake
{
	public class CameraShake : MonoBehaviour
	{
		public float Distance = 0.15f;
		public int Frames = 8;

		private int _framesLeft;
		private bool _shaking;

		// A new shake while one runs starts its count again
		public void Shake()
		{
			_framesLeft = Frames;
			if (!_shaking)
				StartCoroutine(DoShake());
		}

		// Each frame moves the camera by a fresh, fading offset from its origin, and puts it back at the end.
		// If something else moved the camera meanwhile (a follow script), that position becomes the origin.
		IEnumerator DoShake()
		{
			_shaking = true;
			var t = transform;
			Vector3 offset = Vector3.zero, last = t.position;
			while (true)
			{
				var origin = t.position == last ? last - offset : t.position;
				var d = Distance * _framesLeft / Mathf.Max(1, Frames);
				offset = _framesLeft > 0 ? new Vector3(Random.Range(-d, d), Random.Range(-d, d), 0f) : Vector3.zero;
				t.position = last = origin + offset;
				if (_framesLeft-- <= 0)
					break;
				yield return null;
			}
			_shaking = false;
		}

		void OnDisable()
		{
			_shaking = false;
		}
	}
}
