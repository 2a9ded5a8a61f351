using IXTEVIO.Controllers;
using Facebook.Unity;
using UnityEngine;
using IXTEVIO.Models;

/// <summary>
/// Menu ui.
/// </summary>
public class HomeMenuUI : Popups
{
    // Called when the tween is done playing. Isn't called if the tween has ignoreTimeScale == true and the game is paused.
    public override void OnTweenFinished()
    {
        // Deactivate the menu once hidden
        if (!IsShowing)
            gameObject.SetActive(false);
    }
	
	public override void OnBackKeyPressed()
	{
		// On the home menu the back key minimizes the app instead of closing a popup.
		DXJavaLib.MinimizeApp();
	}
}
