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
		
		public static DXAlertDialog GetInstance() {
			if (_instance == null) {
				_instance = GameObject.FindObjectOfType<DXAlertDialog>();
			}
			return _instance;
		}

		public DXAlertDialog SetOkButton(string okText, Callback callback)
		{
            OkCallback = callback;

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
				OkCallback();
                OkCallback = null;
            }
		}
		
		public void OnYesButtonClicked() {
			if (YesNoCallback != null) {
				YesNoCallback(true);
                YesNoCallback = null;
            }
		}
		
		public void OnNoButtonClicked() {
			if (YesNoCallback != null) {
				YesNoCallback(false);
                YesNoCallback = null;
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
