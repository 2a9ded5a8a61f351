/*
 * Storing rate as 1 stops the main menu's periodic rating prompt; the app link is then opened.
 */
using UnityEngine;
using IXTEVIO.Managers;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
	public class RateAndReviewPopup : DXPopup
	{
		public void OnRateButtonClicked()
		{
			PlayerPrefs.SetInt("rate", 1);
			PlayerPrefs.Save();
			Application.OpenURL(DXGameManager.Instance.GplayAppLink);
		}
	}
}
