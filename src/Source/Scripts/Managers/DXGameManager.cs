/*
 * Persistent bootstrapper for the game. Awake registers the singleton, keeps it across scene loads
 * and initializes Facebook, Google Play Games with saved games, the Java plugin and the
 * screen-sleep setting. Startup then runs as a chain. CheckGameVersion fetches a revision number
 * from VersionUrl with a timeout and, when the server's number is not newer, tells the
 * SplashScreen to load the next level. InitMainMenu later signs in silently with Google Play,
 * loads UserProgress and shows a popup chosen by the load result. _initializedAndReady is set when
 * that load succeeds or creates a new save; after that, InitMainMenu goes straight to popup 3.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using IXTEVIO.Models;
using IXTEVIO.Views;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IXTEVIO.Managers {
	public class DXGameManager : MonoBehaviour {
		#region Constants
		#endregion

		#region Methods

        //         Init Flow (I hate it...)
        //****************************
        //***          |           ***
        //* CheckRevisionNumber   ***
        //***    /              ***
        //***         /          ***
        //***   Authenticate    ***
        //***  /                ***
        //***OnUserAuthenticated***
        //***/                   ***
        //***ReadSavedGameCallback***
        //***********|************
        //           |      if has signed in  show main menu
        //***********V************
        //***OnReadSavedGameCallback***
        //****************************

        public DXPopupManager PopupManager_
        {
            // Looked up lazily because the popup manager lives in a scene while this object
            // persists across loads; after a scene change the cached reference tests as null, so
            // the next read searches again.
            get
            {
                if (!_popupManager)
                {
                    _popupManager = FindObjectOfType<DXPopupManager>();
                }
                return _popupManager;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return _initializedAndReady;
            }
        }

        public void CheckGameVersion()
        {
            StartCoroutine(GetRevisionNumber());
        }

        public void PromptUserLogin()
        {
            PopupManager_.ShowPopup(1);
        }

        /// <summary>
        /// Reached from the silent sign-in callback; the save load reports back through
        /// OnReadSavedGameCallback.
        /// </summary>
        public void OnUserAuthenticated()
        {
            UserProgress.Load(OnReadSavedGameCallback);
        }
        #endregion

        //**********************//
        #region delegate implementations
        private void OnFacebookInitialized()
        {
            FB.ActivateApp();
        }

        private void OnGetRevisionNumberFailed()
        {
            PopupManager_.ShowPopup(0);
        }

        private void OnGetRevisionNumberSuccess()
        {
            FindObjectOfType<SplashScreen>().StartLoadLevel();
        }

        /// <summary>
        /// Until a save has been handled this starts authentication; afterwards, returning to the
        /// main menu only shows popup 3.
        /// </summary>
        public void InitMainMenu()
        {
            if (!_initializedAndReady)
            {
                Authenticate();
            }
            else
            {
                if (PopupManager_)
                {
                    PopupManager_.ShowPopup(3);
                }
            }
        }

        /// <summary>
        /// success reports whether the load worked, and newSaved whether a fresh save was created.
        /// A fresh save marks the manager ready and shows popup 2 whatever success is. An existing
        /// save shows popup 3. A failed load with no new save leaves the flag false, so the next
        /// InitMainMenu authenticates again. The loading indicator is hidden in every case.
        /// </summary>
        private void OnReadSavedGameCallback(bool success, bool newSaved)
        {

            if (!success)
            {
                //  直接给confirm用户是不合理的
                //  0行user会同步不到任何东西，系统表、商品表需要2秒后才能同步到，出现的概率比较低
                //  新玩家理论就是没有行的(这里存档机制有问题)

                // 第一次登陆或者服务器出问题 初始化存档然后显示定制角色界面
                if (newSaved)
                {
                    _initializedAndReady = true;
                    PopupManager_.ShowPopup(2);
                }
            }
            else
            {
                if (newSaved)
                {
                    _initializedAndReady = true;
                    PopupManager_.ShowPopup(2);
                }
                else
                {
                    PopupManager_.ShowPopup(3);
                    _initializedAndReady = true;
                }
            }
            LoadingIndicator.Hide();
        }

        #endregion
        //**********************//

        //**********************//
        #region Private API

        private void Awake()
        {
            _instance = this;
            // Keeps this manager alive across level loads; another DXGameManager in a later scene
            // would overwrite _instance in its own Awake.
            DontDestroyOnLoad(_instance);
            InitAllSDKs();
        }

        private void InitAllSDKs()
        {
            // Facebook Init
            if (!FB.IsInitialized)
            {
                // Skipped when the SDK is already initialized, so OnFacebookInitialized, and with
                // it FB.ActivateApp, only runs on the first init.
                FB.Init(OnFacebookInitialized);
            }

            // Google Play Init
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
              .EnableSavedGames()
              .Build();

            // Saved games are enabled in the configuration before InitializeInstance and Activate;
            // Activate makes PlayGamesPlatform the active Social platform.
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = false;
            PlayGamesPlatform.Activate();

            DXJavaLib.Init();
            DXJavaLib.StopNotification();

            // NeverSleep keeps the screen on for the whole session.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        //**********************//


        private IEnumerator GetRevisionNumber(float delayTimeOut = 20f)
        {
            // The loop polls each frame until the request finishes or delayTimeOut seconds of
            // RealTime pass. With the default of 20, a request still pending at 20.0 s reports
            // failure and stops waiting.
            float requestTime = RealTime.time;
            WWW www = new WWW(VersionUrl);

            bool failed = false; 
            while (!www.isDone)
            {
                float deltaTime = RealTime.time - requestTime;
                if (deltaTime >= delayTimeOut && !www.isDone)
                {
                    OnGetRevisionNumberFailed();
                    failed = true;
                    break;
                }
                yield return null;
            }

            if (!failed)
            {
                // An error, a non-numeric body or a timeout each lead to
                // OnGetRevisionNumberFailed; only a parsed number not above GameRevisionNumber
                // goes on to load the next level.
                if (string.IsNullOrEmpty(www.error))
                {
                    int vNumber;
                    if (!int.TryParse(www.text, out vNumber))
                    {
                        OnGetRevisionNumberFailed();
                    }
                    else if (vNumber > GameRevisionNumber)
                    {
                        // A newer server revision (for example server 2 against GameRevisionNumber
                        // 1) stops loading. It shows popup 7 in scene 2 or popup 1 elsewhere
                        // instead of taking the success path.
                        if (PopupManager_)
                        {
                            PopupManager_.ShowPopup(Application.loadedLevel == 2 ? 7 : 1);
                        }
                    }
                    else
                    {
                        OnGetRevisionNumberSuccess();
                    }

                }
                else
                {
                    OnGetRevisionNumberFailed();
                }
            }

            // Disposed on every path, including after the timeout break.
            www.Dispose();
            yield return null; 
        }

        private void Authenticate()
        {
            // The trailing true asks for silent sign-in with no UI; if that fails, the user is
            // prompted with popup 1.
            PlayGamesPlatform.Instance.Authenticate((bool success) =>
            {
                if (success)
                {
                    OnUserAuthenticated();
                }
                else
                {
                    PromptUserLogin();
                }
            }, true /* silent mode */);
        }

        
        //**********************//


        #endregion
        //**********************//

        //**********************//
        #region Properties

        private static DXGameManager _instance;
        /// <summary>
        /// Unlike the other singletons here, this one creates a new GameObject with the component
        /// when none is in the scene; adding the component runs its Awake, which initializes the
        /// SDKs.
        /// </summary>
        public static DXGameManager Instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType<DXGameManager>();

                    if (!_instance)
                    {
                        _instance = new GameObject("DXGameManager").AddComponent<DXGameManager>();
                    }
                }
                return _instance;
            }
        }

        private DXPopupManager _popupManager;
        /// <summary>
        /// Set by OnReadSavedGameCallback; read through IsInitialized and InitMainMenu.
        /// </summary>
        private bool _initializedAndReady = false;

        [HideInInspector]
        public bool JustLoaded = true;          // 是否刚刚加载游戏
        /// <summary>
        /// Compared with the integer returned from VersionUrl; only a strictly greater server value
        /// shows the update popup.
        /// </summary>
        public int GameRevisionNumber = 1;

        public string GplayAppLink = "market://details?id=com.FenmeVia.WrathOfFighters";
        public string VersionUrl = "http://game-server.example:3000/ver";

        #endregion
        //**********************//

        public bool DevMode = false;

    }
}
