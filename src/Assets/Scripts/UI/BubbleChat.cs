/*
 * Shows a chat message on whichever of the two text components is assigned, then hides itself two
 * seconds after the latest Show.
 */
using UnityEngine;
using System.Collections;
using IXTEVIO.Managers;

namespace IXTEVIO.Views
{
    public class BubbleChat : MonoBehaviour
    {
        public string OwnerPID
        {
            get;
            set;
        }

        public UnityEngine.UI.Text MessageLabel;
        public UILabel MessageUILabel;
        
        
        public void Show(string message)
        {
            gameObject.SetActive(true);
            // SetActive(true) raises OnEnable only when the object was inactive, so this direct
            // call restarts the hide timer when a message arrives while the bubble is already
            // visible.
            OnEnable();

            if (MessageLabel)
                this.MessageLabel.text = message;

            if (MessageUILabel)
                this.MessageUILabel.text = message;
        }

        void OnEnable()
        {
            // Stopping by name first keeps a single hide timer running.
            StopCoroutine("Hide");
            StartCoroutine("Hide");
        }

        IEnumerator Hide()
        {
            yield return new WaitForSeconds(2);
            gameObject.SetActive(false);
        }
    }
}
