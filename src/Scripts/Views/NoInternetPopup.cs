/*
 * Retry depends on the loaded scene. Scene 0 quits, scene 2 goes back one popup and retries the
 * connection, and any other scene leaves the current multiplayer room.
 */
using UnityEngine;
using IXTEVIO.Managers;
using IXTEVIO.Controllers;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
	public class NoInternetPopup : DXPopup
	{
		public void OnRetryButtonClicked()
		{
			if (Application.loadedLevel == 0)
			{
				 Application.Quit();
			}
			else if (Application.loadedLevel == 2)
			{
				Manager.MoveBackToPreviousPopup();
				ConnectivityManager.Instance.RetryConnection();
			}
			else
			{
				var m = MultiplayerManager.Instance;
				if  (m)
					m.LeaveThisRoom();
			}
		}
	}
}
