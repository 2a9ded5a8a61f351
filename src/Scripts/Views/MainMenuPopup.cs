using UnityEngine;
using IXTEVIO.Models;
using Facebook.Unity;
using IXTEVIO.Managers;
using GooglePlayGames;
using System.Linq;

namespace IXTEVIO.Views
{
	public class MainMenuPopup : DXPopup
	{
		public StoreListingParser DataParser { get; private set; }
		public UILabel MoneyLabel;
		public HeroCustomizationPopup Customization;
		public GameObject AdsButton;
		public GameObject ResetLivesButton;
	
		private bool _clickAds;
	
		void OnEnable()
		{
			if (Manager)
				Manager.ClearStack();
		
			LoadingIndicator.Hide();
			var user = UserProgress.CurrentSaved;
			MoneyLabel.text = user.Money.ToString();
			if (DataParser != null)
				UserProgress.CurrentSaved.GetEquipedItemDetails(DataParser);
		}
	
		void Start()
		{
			ResetLivesButton.SetActive(DXGameManager.Instance.DevMode);
		
			DataParser = new StoreListingParser();
			DataParser.Parse();
			Customization.DataParser = DataParser;
		
			var gm = DXGameManager.Instance;
			if (!gm.JustLoaded)
			{
				UserProgress.CurrentSaved.GetEquipedItemDetails(DataParser);
				int rate = PlayerPrefs.GetInt("rate", 0);
				if (rate != 1)
				{
					int ot = PlayerPrefs.GetInt("ot", 0);
					ot += 1;
					PlayerPrefs.SetInt("ot", ot);
					if (ot % 20 == 0 && Manager)
						Manager.ShowPopup(Manager.PopupList.Length - 2);
					PlayerPrefs.Save();
				}
			}
		
			gm.JustLoaded = false;
			AdColony.OnV4VCResult += OnV4VCResult;

			var lm = FindObjectOfType<LivesManager>();
			if (lm)
				lm.Init();
		}
	
		public void OnWatchAdButtonClicked()
		{
			_clickAds = AdsManager.HasRewardVideo();
			AdsManager.ShowRewardVideo();
		}

		// a skipped or failed reward video gives no life on resume
		void OnV4VCResult(bool success, string zoneId, int amount)
		{
			_clickAds &= success;
		}

		void OnDestroy()
		{
			AdColony.OnV4VCResult -= OnV4VCResult;
		}
	
		public void OnPlayButtonClicked()
		{
			if (Manager)
				Manager.ShowPopup(4);
		}
	
		public void OnHeroButtonClicked()
		{
			if (Manager)
				Manager.ShowPopup(5);
		}
	
		public void OnLeaderboardButtonClicked()
		{
			if (Manager)
			{
				if (FB.IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains("user_friends"))
					Manager.ShowPopup(6);
				else
					Manager.ShowPopup(10);
		
			}
		}
	
		public void OnRedeemCodeButtonClicked()
		{
			if (Manager)
			{
				Manager.ShowPopup(11);
			}
		}
	
		public void OnAcheivementButtonClicked()
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
	
		public void OnSettingButtonClicked()
		{
			if (Manager)
				Manager.ShowPopup(8);
		}
	
	
		void LateUpdate()
		{
			
			var lives = (int)UserProgress.CurrentSaved.Lives;
			if (lives < 5 && AdsManager.HasRewardVideo())
			{
				AdsButton.SetActive(true);
			}
			else if ((lives >= 5 && AdsButton.activeInHierarchy))
			{
				AdsButton.SetActive(false);
			}
			
		}
	
		public override void OnBackKeyPressed()
		{
			#if UNITY_ANDROID && !UNITY_EDITOR
			DXJavaLib.MinimizeApp();
			#endif
		}
	
		void OnApplicationPause(bool pause)
		{
			if (_clickAds && !pause)
			{
				_clickAds = false;

				UserProgress.CurrentSaved.Lives += 1;

				int currentLives = (int)UserProgress.CurrentSaved.Lives;
				if (currentLives >= 5)
				{
					UserProgress.CurrentSaved.LoseLifeTime = -1;
				}
			
				UserProgress.Save(Time.realtimeSinceStartup, null);

				AdsButton.SetActive(currentLives < 5 && AdsManager.HasRewardVideo());
				if (Manager)
					Manager.ShowPopup(Manager.PopupList.Length - 3);
			}
		}
	
		public void ResetLives()
		{
			var curr = UserProgress.CurrentSaved;
			curr.Lives = 5;
			UserProgress.Save(Time.realtimeSinceStartup, null);
		}
	}
}
