/*
 * Connection-status icon with three states: hidden, blinking while retrying, and shown steadily
 * when disconnected, where a tap asks ConnectivityManager to retry.
 */
using UnityEngine;

using IXTEVIO.Controllers;
using IXTEVIO.Managers;

namespace IXTEVIO.Views
{
	public class WifiIcon : MonoBehaviour
	{
		public enum IconStates { Hiding, Retrying, Disconnected }
		public UIButton wifiButton;
		IconStates _state = IconStates.Hiding;

		float _blinkDt;
		public float blinkFrequency = 0.5f;

		public void SetState(IconStates state)
		{
			_state = state;
			if (state == IconStates.Hiding) {
				gameObject.SetActive (false);
			} else {
				// Resetting the timer and color makes each visible state start fully opaque.
				_blinkDt = 0f;
				gameObject.SetActive (true);
				wifiButton.defaultColor = Color.white;
			}
		}

		public void OnWifiButtonClicked()
		{
			if (_state == IconStates.Hiding || _state == IconStates.Retrying)
				return;

			ConnectivityManager cnMgr = ConnectivityManager.Instance;
			if (cnMgr) {
				cnMgr.RetryConnection ();
			}
		}

		void LateUpdate()
		{
			if(_state == IconStates.Retrying)
			{
				_blinkDt += Time.deltaTime;
				// Alpha flips between 1 and 0 every blinkFrequency seconds, so 0.5 gives one full
				// on-off cycle per second.
				if(_blinkDt >= blinkFrequency)
				{
					_blinkDt = 0f;
					Color c = wifiButton.defaultColor;
					c.a = (c.a == 1f ? 0 : 1);
					wifiButton.defaultColor = c;
				}
			}
		}
	}
}
