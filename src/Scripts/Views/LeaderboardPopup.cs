/*
 * Shows the player's Facebook friends ranked by wins, taking the player's own row from local
 * progress. Wins and losses travel as one integer score: "1" followed by each count zero-padded to
 * four digits. UpdateScore and the share button encode it, and UserScoreItem decodes it. On
 * enable, a logged-in player first posts the score until a post succeeds. RefreshLeaderboard then
 * fetches the app's scores and orders them, and DisplayScores rebuilds the grid rows. Without a
 * token, only the local player is shown, at rank 1.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using IXTEVIO.Managers;
using IXTEVIO.Models;
using IXTEVIO.Controllers;
using System.Linq;

namespace IXTEVIO.Views
{
	public struct UserScoreItem
	{
		public string ID { get; set; }
		public string Name { get; set; }
		public string Score{ get; set; }
	
		/// <summary>
		/// When logged out, or for the logged-in player's own entry, returns local wins. Otherwise
		/// it drops the leading 1 and parses the next four digits, e.g. "100120003" gives 12. An
		/// empty or "0" score gives 0.
		/// </summary>
		public int GetWins()
		{
			if (!FB.IsLoggedIn || ID == AccessToken.CurrentAccessToken.UserId)
			return (int)UserProgress.CurrentSaved.Win;
		
			if (string.IsNullOrEmpty(Score) || Score == "0")
				return 0;
		
			string nums = Score.Remove(0, 1);
			return int.Parse(nums.Substring(0, 4));
		}
	
		public int GetLose()
		{
			if (!FB.IsLoggedIn || ID == AccessToken.CurrentAccessToken.UserId)
				return (int)UserProgress.CurrentSaved.Lose;
		
			if (string.IsNullOrEmpty(Score) || Score == "0")
				return 0;
		
			string nums = Score.Remove(0, 1);
			// Losses are the four digits after the wins, e.g. "100120003" gives 3.
			return int.Parse(nums.Substring(4, 4));
		}
	}


	public class LeaderboardPopup : DXPopup
	{
		public UILabel InfoLabel;
		public LeaderboardScoreItem ScoreItemPrefab;
		public UICenterOnChild CenterOnChild;
		public UIGrid Grid;
		public LeaderboardScoreItem Item;
		public GameObject ShareButton;
		private List<UserScoreItem> _items;
		private List<GameObject> _lastItems;
	
		private bool _updated;
		private bool _loading;
	
		private string _username = string.Empty;
	
		void OnEnable()
		{
			try{
				if (AccessToken.CurrentAccessToken != null)
				{
					// The share button is visible only while the publish permission is missing.
					ShareButton.SetActive(!AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"));
					if (!_updated)
						UpdateScore();
					else
						RefreshLeaderboard();
			
					if (string.IsNullOrEmpty(_username))
						LoadMyProfile();
				}
				else{
					var p = UserProgress.CurrentSaved;
					Item.SetView(null, p.DisplayName, p.Win.ToString(), p.Lose.ToString());
					Item.SetRank(1);
				}
		
			}catch(System.NullReferenceException ex){
			
			}
		}
	
		private void UpdateScore()
		{
			var user = UserProgress.CurrentSaved;
		
			// Posting needs the publish permission; without it, the board is only refreshed.
			if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
			{
				string win = user.Win.ToString();
			
				for (int i = win.Length; i < 4; i++)
					win = "0" + win;
			
				string lose = user.Lose.ToString();
			
				for (int i = lose.Length; i < 4; i++)
					lose = "0" + lose;
			
				var wwwForm = new WWWForm();
				// For example, 12 wins and 3 losses post 100120003. The leading 1 keeps the padded
				// zeros of the wins from being dropped by int.Parse.
				wwwForm.AddField("score", int.Parse("1" + win + lose));
				FB.API("/me/scores", HttpMethod.POST, r =>
				{
					// Only a successful post marks the score as updated, so later enables go
					// straight to refreshing.
					_updated = string.IsNullOrEmpty(r.Error);
					RefreshLeaderboard();
				}, wwwForm);
			}
			else
				RefreshLeaderboard();
		
		
	
		}
	
		private void LoadMyProfile()
		{
			// Prevents overlapping profile requests; the flag clears when the response arrives,
			// whatever its outcome.
			if (_loading)
				return;
		
			_loading = true;
		
			FB.API("/me", HttpMethod.GET, result => 
			{
				_loading = false;
			
				if (string.IsNullOrEmpty(result.Error))
				{
					var dic = (Dictionary<string, object>)result.ResultDictionary;
					_username = dic["name"].ToString();
					Item.SetView(dic["id"].ToString(), _username);
				}
			});
		}
	
		private void RefreshLeaderboard()
		{
			LoadingIndicator.Show();
		
			var user = UserProgress.CurrentSaved;
			// The player's own row is refreshed from local progress before the friends request,
			// and keeps its current picture.
			Item.SetView(Item.ImageSprite.sprite2D, _username, user.Win.ToString(), user.Lose.ToString());
		
			if (_items == null)
				_items = new List<UserScoreItem>();
		
			_items.Clear();
		
			InfoLabel.gameObject.SetActive(false);
		
			FB.API("/" + FB.AppId + "/scores", HttpMethod.GET, result => 
			{
				if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
				{
					if (result.ResultDictionary.ContainsKey("data"))
					{
						var data = result.ResultDictionary["data"] as List<object>;
						if (data != null && data.Count > 0)
						{
							for (int i = 0; i < data.Count; i++)
							{
								var json = (Dictionary<string, object>)data[i];
								var item = new UserScoreItem{ Score = json["score"].ToString() };
								var userData = (Dictionary<string, object>)json["user"];
								item.ID = userData["id"].ToString();
								item.Name = userData["name"].ToString();
								_items.Add(item);
							}
							// Orders entries by GetWins. Each index from 1 is compared with every
							// index, swapping when the entry at i has more wins and then tracking
							// the wins now at i. For wins 5,3,8: i=1 makes no swap; i=2 swaps with
							// 0 giving 8,3,5, then with 1 giving 8,5,3.
							for (int i = 1; i < _items.Count; i++)
							{
								var itemi = _items[i];
								int compare = itemi.GetWins();
								var actual = compare;
								for (int j = 0; j < _items.Count; j++)
								{
									var itemj = _items[j];
									compare = itemj.GetWins();
									if (actual > compare)
									{
										actual = compare;
										var temp = _items[i];
										_items[i] = _items[j];
										_items[j] = temp;
									}
								}
							}
						
							DisplayScores();
						}
						else{
							
							InfoLabel.gameObject.SetActive(true);
							InfoLabel.text = "It's lonely here. Let's invite some friends to join this game!";
							LoadingIndicator.Hide();
						}
					}
					else
						LoadingIndicator.Hide();
				}
				else{
					LoadingIndicator.Hide();
					InfoLabel.gameObject.SetActive(true);
					InfoLabel.text = result.Error;
				}
			});
		}
	
		private void DisplayScores()
		{
			LoadingIndicator.Hide();
		
			if (_lastItems != null && _lastItems.Count > 0)
			{
				// Rows from the previous display are destroyed before rebuilding, so repeated
				// refreshes don't stack duplicate rows.
				for (int i = _lastItems.Count - 1; i >= 0; i--)
					Destroy(_lastItems[i]);
			}
		
			if (_lastItems == null)
				_lastItems = new List<GameObject>();
		
			_lastItems.Clear();
		
			var userId = AccessToken.CurrentAccessToken.UserId;
		
			for (int i = 0; i < _items.Count; i++)
			{
				var item = _items[i];
			
				var o = Instantiate(ScoreItemPrefab);
				// Rank is the 1-based position after ordering; when a row's ID matches the
				// player's, it also sets the rank on the player's own row.
				o.SetView(item, i + 1);
				o.centerOfChild = CenterOnChild;
				Grid.AddChild(o.transform);
				o.transform.localScale = Vector3.one;
				_lastItems.Add(o.gameObject);
			
				if (item.ID == userId)
					Item.SetRank(i + 1);
		
			}
	

			Grid.enabled = true;
		}
	
		public void OnInviteButtonClicked()
		{
			FB.Mobile.AppInvite(new System.Uri("https://fb.me/APP_LINK_ID"));
		}
	
	
		public void OnShareButtonClicked()
		{
			FB.LogInWithPublishPermissions(new string[]{ "publish_actions" }, r =>
			{
				try {
					if (string.IsNullOrEmpty(r.Error))
					{
						// Once the permission is granted, hides the share button and posts the
						// score with the same encoding as UpdateScore, refreshing the board on
						// success.
						var confirm = AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions");
						ShareButton.SetActive(!confirm);
				
						if (confirm)
						{
						
							var user = UserProgress.CurrentSaved;
							string win = user.Win.ToString();
						
							for (int i = win.Length; i < 4; i++)
								win = "0" + win;
						
							string lose = user.Lose.ToString();
						
							for (int i = lose.Length; i < 4; i++)
								lose = "0" + lose;
						
							var wwwForm = new WWWForm();
							wwwForm.AddField("score", int.Parse("1" + win + lose));
							FB.API("/me/scores", HttpMethod.POST, re =>
							{
								if (string.IsNullOrEmpty(re.Error))
								{
									RefreshLeaderboard();
									_updated = true;
								}
							}, wwwForm);
						}
					}
				} catch(System.NullReferenceException ex) {
				}
			});
		}
	
	}
}
