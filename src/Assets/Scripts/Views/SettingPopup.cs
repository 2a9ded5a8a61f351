/*
 * Settings popup that toggles sound effects and music, saves their volumes in PlayerPrefs under
 * "sfx" and "music", opens other popups or a Facebook page, and logs out.
 */
using System.Collections;
using UnityEngine;

using IXTEVIO.Models;
using IXTEVIO.Managers;
using IXTEVIO.Controllers;

namespace IXTEVIO.Views
{
	public class SettingPopup : Models.DXPopup
	{
		public ToggleUIButton SoundButton;
		public ToggleUIButton MusicButton;
		public AudioSource BackgroundMusicSource;
		bool _paused;
		bool _opening;
        
		public SettingPopup () : base()
		{
		}

		/// <summary>
		/// Tries the app URL first, and if no pause is reported within one second, falls back to
		/// the web page. _opening blocks repeated starts while the coroutine waits.
		/// </summary>
		IEnumerator OpenFacebookPage()
		{
			_opening = true;
			_paused = false;
			Application.OpenURL ("fb://page/000000000000000");
			yield return new WaitForSeconds (1f);
			if (!_paused) {
				Application.OpenURL ("https://m.facebook.com/ExampleGameStudio");
			}
			_opening = false;
		}

		/// <summary>
		/// Only sets the flag; each OpenFacebookPage run clears it at its start.
		/// </summary>
		void OnApplicationPause(bool paused)
		{
			if (paused) {
				_paused = true;
			}
		}

		void Start()
		{
			// Toggles start in their default state and are switched once when the saved volume is
			// exactly zero; the defaults of 1 and 0.4 match the "on" values the click handlers
			// write.
			bool isMuted = PlayerPrefs.GetFloat ("sfx", 1f) == 0f;
			bool isOffM = PlayerPrefs.GetFloat ("music", 0.4f) == 0f;

			if (isMuted && SoundButton) {
				SoundButton.Switch ();
			}

			if (isOffM && MusicButton) {
				MusicButton.Switch ();
			}
		}

		public void OnSoundToggleButtonClicked()
		{
			SoundButton.Switch ();

			float toVal = SoundButton.IsOn ? 1 : 0;
			PlayerPrefs.SetFloat ("sfx", toVal);

			// Every active AudioSource found at click time except the music source is set to
			// volume 1 or 0.
			AudioSource[] sources = FindObjectsOfType<AudioSource> ();
			if(sources != null && sources.Length > 0)
			{
				for (int i = 0; i < sources.Length; i++) {
					AudioSource s = sources [i];
					if (s != BackgroundMusicSource) {
						s.volume = toVal;
					}
				}
			}

			PlayerPrefs.Save ();
		}

		public void OnMusicToggleButtonClicked()
		{
			MusicButton.Switch ();

            // Music on restores 0.4 and starts playback if it stopped; off sets 0 and stops it.
            float vol = MusicButton.IsOn ? 0.4f : 0f;
            PlayerPrefs.SetFloat ("music", vol);

			BackgroundMusicSource.volume = vol;
			if (vol == 0f) {
				BackgroundMusicSource.Stop ();
			} else if (!BackgroundMusicSource.isPlaying) {
				BackgroundMusicSource.Play ();
			}
			PlayerPrefs.Save ();
		}

		public void OnAboutButtonClicked()
		{
			if (Manager) {
				// The About popup is the last entry in the manager's popup list.
				Manager.ShowPopup (Manager.PopupList.Length - 1);
			}
		}

		public void OnFindUsOnFacebookButtonClicked()
		{
			if(!_opening)
				StartCoroutine (OpenFacebookPage ());
		}

        public void OnSwitchHeroeButtonClicked()
        {
            if (Manager)
            {
                // Popup index 2 must be a SelectGenderPopup or the cast throws; setting the flag
                // makes it show its back button.
                SelectGenderPopup p = (SelectGenderPopup)Manager.GetPopUp(2);
                p.ShowedFromSetting = true;
                Manager.ShowPopup(2);
            }
        }

		/// <summary>
		/// Closes saved progress, signs out of Google Play Games and, when logged in, Facebook,
		/// then asks for a new login.
		/// </summary>
		public void OnLogOutButtonClicked()
		{
			//need no save file for the new User
			UserProgress.Close ();
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut ();

			if (Facebook.Unity.FB.IsLoggedIn) {
				Facebook.Unity.FB.LogOut ();
			}
            DXGameManager.Instance.PromptUserLogin();
		}
    }
}
