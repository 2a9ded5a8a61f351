/*
 * Sets up the home screen. It loads thumbnails, frees unused assets and applies the saved music
 * preference. It also starts main-menu initialization on DXGameManager and checks connectivity
 * again after a one-second delay.
 */
using UnityEngine;
using System.Collections;
using IXTEVIO.Managers;

namespace IXTEVIO.Views
{

    public class HomeScreenMenu : MonoBehaviour
    {

        #region Methods

        // Use this for initialization
        void Start()
        {
            thumbnailLoader.Load();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            StartCoroutine(DelayInit());

            // Player Prefs
            Audio.volume = PlayerPrefs.GetFloat("music", 0.4f) != 0.0f ? 0.4f : 0.0f;
            if (Audio.volume == 0.0f)
            {
                Audio.Stop();
            }
        }

        private IEnumerator DelayInit()
        {
            DXGameManager.Instance.InitMainMenu();
            yield return new WaitForSeconds(1);
            ConnectivityManager.Instance.RetryConnection();
        }

        #endregion
        //**********************//

        #region Members

        public ThumbnailSpriteLoader thumbnailLoader;
        public AudioSource Audio;

        #endregion
        //**********************//
    }

}
