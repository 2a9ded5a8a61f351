/*
 * Each frame, copies the lives manager's next-update text into the label, only when both are set
 * and the manager reports updates.
 */
using UnityEngine;
using IXTEVIO.Managers;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
	public class NotEnoughPowerPopup : DXPopup
	{
		public LivesManager _livesManager;
		public UILabel LivesLabel;
	
		
		void Update()
		{
			if (_livesManager && _livesManager.HasUpdates && LivesLabel)
			{
				LivesLabel.text = _livesManager.NextUpdateString;
			}
		}
	}
}
