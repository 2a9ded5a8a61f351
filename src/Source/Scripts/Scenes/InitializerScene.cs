using UnityEngine;
using System.Collections;

/// <summary>
/// Do initialization stuffs such as Loading some manager object as a DontDestroyOnLoad object,
/// then give flow control to the welcome popup.
/// </summary>
public class InitializerScene : MonoBehaviour {


    #region Methods

        #region Default Implementations
        private void Start()
        {
            // Started by name, so renaming LoadNextScene breaks it silently.
            StartCoroutine("LoadNextScene");
        }

        #endregion


        private IEnumerator LoadNextScene()
        {
            // Loads whichever scene follows this one in the build order.
            AsyncOperation op = Application.LoadLevelAsync(Application.loadedLevel + 1);
            yield return op;
        }

    #endregion

}
