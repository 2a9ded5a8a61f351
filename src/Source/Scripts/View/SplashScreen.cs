using UnityEngine;
using IXTEVIO.Managers;

namespace IXTEVIO.Views
{
    // Asks the game server for its revision; DXGameManager calls StartLoadLevel when the game is up to date
    public class SplashScreen : MonoBehaviour
    {
        void Start()
        {
            DXGameManager.Instance.CheckGameVersion();
        }

        public void StartLoadLevel()
        {
            Application.LoadLevel(Application.loadedLevel + 1);
        }
    }
}
