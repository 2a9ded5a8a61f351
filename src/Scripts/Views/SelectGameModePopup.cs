/*
 * The three mode buttons differ only in the mode they hand to the lobby popup: 0, 1 or 2. Each one
 * needs a connection. With at least one life, it sets the mode on the popup at index 9 and shows
 * it; with no lives, it shows popup 12.
 */
using UnityEngine;
using IXTEVIO.Managers;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
	public class SelectGameModePopup : DXPopup
	{
		private LobbyPopup _nextPopup;
	
		void Start()
		{
			if (Manager)
				_nextPopup = Manager.GetPopUp(9) as LobbyPopup;
		}
	
		private int Lives
		{
			get
			{
				return (int)UserProgress.CurrentSaved.Lives;
			}
		}
		
		public void On1v1ButtonClicked()
		{
			if (!CheckInternet())
				return;
			
			if (Lives > 0)
			{
			
				if (_nextPopup)
					 _nextPopup.SetMode(0);
			
				if (Manager)
					Manager.ShowPopup(9);
			}
			else
			{
				if (Manager)
					Manager.ShowPopup(12);
			}
		}
	
		public void On1v2ButtonClicked()
		{
		
			if (!CheckInternet())
				return;
		
			if (Lives > 0)
			{
				if (_nextPopup)
					 _nextPopup.SetMode(1);
			
				if (Manager)
					Manager.ShowPopup(9);
			}
			else
			{
				if (Manager)
					Manager.ShowPopup(12);
			}
		}

		public void On1v3ButtonClicked()
		{

			if (!CheckInternet())
				return;
			
			if (Lives > 0)
			{
				if (_nextPopup)
					 _nextPopup.SetMode(2);
			
				if (Manager)
					Manager.ShowPopup(9);
			}
			else
			{
				if (Manager)
					Manager.ShowPopup(12);
			}
		}
	
		/// <summary>
		/// When offline, starts a reconnect and shows popup 0, then reads the flag again, so the
		/// click goes ahead only if the flag is true by then.
		/// </summary>
		private bool CheckInternet()
		{
			var cm = ConnectivityManager.Instance;
			if (!cm.IsConnectedToInternet)
			{
				cm.RetryConnection();
			
				if (Manager)
					Manager.ShowPopup(0);
			}
		
			return cm.IsConnectedToInternet;
		}
	}
}
