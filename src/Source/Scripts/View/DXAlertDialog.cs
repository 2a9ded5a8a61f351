/*
 * Reusable alert popup with either a single OK button or a Yes/No pair. SetOkButton or
 * SetYesNoButton chooses which buttons are visible, sets their labels and stores the callback.
 * Both return the dialog, so calls can be chained with Show. Each click handler clears the stored
 * callback before invoking it, so a callback runs once per setup even if its button is pressed
 * twice.
 */
using UnityEngine;
using IXTEVIO.Models;

namespace IXTEVIO.Views {
    public class DXAlertDialog : DXPopup {
		
		#region Constants

		#endregion
		
		#region Properties
		
		private static DXAlertDialog _instance;

		private Callback OkCallback;
		private Callback<bool> YesNoCallback;
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// FindObjectOfType only finds active objects, so the first call has to come while the
		/// dialog is active; after that the cached instance is returned.
		/// </summary>
		public static DXAlertDialog GetInstance() {
			if (_instance == null) {
				_instance = GameObject.FindObjectOfType<DXAlertDialog>();
			}
			return _instance;
		}

		public DXAlertDialog SetOkButton(string okText, Callback callback)
		{
            OkCallback = callback;

            // Each label's parent object is switched rather than the label itself, so whole
            // buttons appear or disappear.
            yesLabel.cachedTransform.parent.gameObject.SetActive(false);
            noLabel.cachedTransform.parent.gameObject.SetActive(false);
            okLabel.cachedTransform.parent.gameObject.SetActive(true);

			okLabel.text = okText;

			return this;
		}

		public DXAlertDialog SetYesNoButton(string yesText, string noText, Callback<bool> callback)
		{
            yesLabel.cachedTransform.parent.gameObject.SetActive(true);
            noLabel.cachedTransform.parent.gameObject.SetActive(true);
            okLabel.cachedTransform.parent.gameObject.SetActive(false);

            YesNoCallback = callback;

			yesLabel.text = yesText;
			noLabel.text = noText;
			
			return this;
		}
		
		public void OnOkButtonClicked() {
			if (OkCallback != null) {
				var callback = OkCallback;
                // Cleared before the call, so a callback that sets up the dialog again keeps its
                // new callback, and a repeated click does nothing.
                OkCallback = null;
				callback();
            }
		}
		
		public void OnYesButtonClicked() {
			if (YesNoCallback != null) {
				var callback = YesNoCallback;
                // Yes and No share one callback, so whichever is pressed first uses it up and the
                // other does nothing.
                YesNoCallback = null;
				callback(true);
            }
		}
		
		public void OnNoButtonClicked() {
			if (YesNoCallback != null) {
				var callback = YesNoCallback;
                YesNoCallback = null;
				callback(false);
            }
		}

        #endregion

        #region Members

        public UILabel yesLabel;
        public UILabel noLabel;
        public UILabel okLabel;

        #endregion

    }
}
