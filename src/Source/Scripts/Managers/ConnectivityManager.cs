/*
 * Tracks whether the device has internet access and shows it in the UI. A native plugin, or
 * RetryConnection's request to the game's version URL, passes a "True" or "False" string to
 * OnConnectivityChanged. That method stores the flag and calls SetConnectionState, which updates
 * the Wi-Fi icon. On disconnect it opens popup 0 through a lazily found DXPopupManager and hides
 * game input in scenes past build index 2. On reconnect in scene 2 it asks a LivesManager that is
 * in error to initialize or refresh.
 */
using UnityEngine;
using IXTEVIO.Views;

namespace IXTEVIO.Managers
{
    public class ConnectivityManager : MonoBehaviour
    {
        #region Properties

        private static ConnectivityManager _instance;

        /// <summary>
        /// Awake sets the instance directly, so the getter searches the scene only when it is read
        /// before Awake or after the object was destroyed, and it yields null if no manager exists.
        /// </summary>
        public static ConnectivityManager Instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType<ConnectivityManager>();
                }
                return _instance;
            }
        }

        public bool IsConnectedToInternet { get; private set; }

        #endregion

        #region Methods

        private void Awake()
        {
            _instance = this;
            // Starts as connected, so connectivity checks such as the customization Apply button
            // pass until a probe or the plugin reports otherwise.
            IsConnectedToInternet = true;
        }

        void Start()
        {
        }

        private void SetConnectionState(WifiIcon.IconStates state)
        {
            WifiIcon.SetState(state);

            if (state == WifiIcon.IconStates.Disconnected)
            {
                if (!_popupManager)
                {
                    _popupManager = FindObjectOfType<DXPopupManager>();
                }

                _popupManager.ShowPopup(0);

                // 隐藏按键输入
                if (Application.loadedLevel > 2)
                {
                    DXGameInput.Instance.gameObject.SetActive(false);
                }
            }
            else if(state == WifiIcon.IconStates.Hiding)
            {
                // Reconnect recovery only runs in build index 2; in other scenes reconnecting just
                // changes the icon.
                if (Application.loadedLevel == 2)
                {
                    if (!_livesManager)
                    {
                        _livesManager = FindObjectOfType<LivesManager>();
                    }

                    // Only a LivesManager flagged in error is touched: an uninitialized one gets
                    // Init, one that is checking gets UpdateCurrentLives, and an initialized one
                    // that is not checking is left alone.
                    if (_livesManager && _livesManager.IsError)
                    {
                        if (!_livesManager.IsInitialized)
                        {
                            _livesManager.Init();
                        }
                        else if(_livesManager.IsChecking)
                        {
                            _livesManager.UpdateCurrentLives();
                        }

                    }
                }
            }
        }

        public void RetryConnection()
        {
            WifiIcon.SetState(WifiIcon.IconStates.Retrying);
            StartCoroutine(CheckConnection());
        }

        // Whether the game server answers tells whether the internet is back
        private System.Collections.IEnumerator CheckConnection()
        {
            WWW www = new WWW(DXGameManager.Instance.VersionUrl);
            yield return www;
            // A response with no error string counts as connected; the bool is turned into
            // "True"/"False" so it goes through the same string entry point the plugin calls.
            OnConnectivityChanged(string.IsNullOrEmpty(www.error).ToString());
            www.Dispose();
        }

        //**********************//
        // 由AndroidStudio的Plugin去调用
        //**********************//
        public void OnConnectivityChanged(string state)
        {
            // bool.Parse accepts "True"/"False" in any letter case and throws on anything else, so
            // every caller must send one of those.
            IsConnectedToInternet = bool.Parse(state);
            SetConnectionState(IsConnectedToInternet ? WifiIcon.IconStates.Hiding : WifiIcon.IconStates.Disconnected);
        }

        #endregion

        #region Members

        public WifiIcon WifiIcon;

        private DXPopupManager _popupManager;
        private LivesManager _livesManager;
        #endregion
    }

}
