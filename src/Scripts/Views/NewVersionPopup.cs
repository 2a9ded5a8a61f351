/*
 * Exit opens the app store link held by the game manager.
 */
using UnityEngine;
using IXTEVIO.Managers;
using IXTEVIO.Models;

public class NewVersionPopup : DXPopup
{
	public void OnExitButtonClicked()
	{
		Application.OpenURL(DXGameManager.Instance.GplayAppLink);
	}
}
