/*
 * A leaderboard row that fills its labels from scores or a user entry, shows a medal for ranks one
 * to four and downloads the user's Facebook profile picture into its sprite. Setting
 * IgnoreFocusable turns off the inherited focus behaviour.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace IXTEVIO.Views
{
	/// <summary>
	/// Leaderboard score item.
	/// </summary>
	public class LeaderboardScoreItem : FocusableUI
	{
		public UI2DSprite ImageSprite;
		public UISprite MedalSprite;
		public UILabel RankLabel;
		public UILabel NameLabel;
		public UILabel WinLabel;
		public UILabel LoseLabel;
		public bool IgnoreFocusable;
		public bool IsMine;
		private bool _loaded;
		
		/// <summary>
		/// Set the view.
		/// </summary>
		/// <param name="_sprite">Picture sprite.</param>
		/// <param name="_name">Name.</param>
		/// <param name="_wins">Wins.</param>
		/// <param name="_loses">Loses.</param>
		public void SetView(Sprite _sprite, string _name, string _wins, string _loses)
		{
			ImageSprite.sprite2D = _sprite;
			NameLabel.text = _name;
			WinLabel.text = _wins;
			LoseLabel.text = _loses;
		}
		
		public void SetRank(int rank)
		{
			if (RankLabel)
			{
				RankLabel.text = rank.ToString();
			}
			// Ranks 1 to 4 use the sprite "bagde" + rank. Rank 1 gets height 88 on the player's
			// own row or 76 on others, and the other medals get 73 or 63.
			if (rank <= 4)
			{
				MedalSprite.spriteName = "bagde" + rank;
				var textureDefaultWith = IsMine ? 73 : 63;
				var textureDefaultHeight = IsMine ? 88 : 76;
				MedalSprite.height = rank == 1 ? textureDefaultHeight : textureDefaultWith;
				MedalSprite.gameObject.SetActive(true);
			}
			else
			{
				MedalSprite.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Set the view.
		/// </summary>
		/// <param name="item">User score item.</param>
		/// <param name="rank">Rank.</param>
		public void SetView(UserScoreItem item, int rank)
		{
			this.SetView(null, item.Name, item.GetWins().ToString(), item.GetLose().ToString());
			this.SetRank(rank);
			// Once a picture has loaded, later refreshes keep it instead of downloading again.
			if (!_loaded)
			{
				FetchImage(item.ID);
			}
		}
		
		/// <summary>
		/// Sets the view.
		/// </summary>
		/// <param name="userId">User identifier.</param>
		/// <param name="_name">Name.</param>
		public void SetView(string userId, string _name)
		{
			NameLabel.text = _name;
			FetchImage(userId);
		}
		
		/// <summary>
		/// Fetchs the image.
		/// </summary>
		/// <param name="userId">User identifier.</param>
		void FetchImage(string userId)
		{
			// Coroutines cannot start on an inactive object, so hidden rows skip the download.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(DownloadImage("https://graph.facebook.com/" + userId + "/picture?type=large"));
			}
		}
		
		/// <summary>
		/// Downloads the image.
		/// </summary>
		/// <returns>The image.</returns>
		/// <param name="url">URL.</param>
		IEnumerator DownloadImage(string url)
		{
			var www = new WWW(url);
			yield return www;
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				var t = www.texture;
				if (t)
				{
					var sprite = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), Vector2.zero);
					
					// The old sprite's texture is destroyed before it is replaced, so repeated
					// downloads do not leave old textures behind.
					if (ImageSprite.sprite2D)
					{
						Destroy(ImageSprite.sprite2D.texture);
					}

					ImageSprite.sprite2D = sprite;
					
					_loaded = true;
				}
			}
			
			www.Dispose();
		}
		
		public void SetScoresView(string rawScore)
		{
			// Expects one leading digit, then four digits of wins and four of losses, so
			// "100120003" gives 12 wins and 3 losses.
			rawScore = rawScore.Remove(0, 1);
			
			var wins = rawScore.Substring(0, 4);
			var loses = rawScore.Substring(4, 4);
			
			WinLabel.text = int.Parse(wins).ToString();
			LoseLabel.text = int.Parse(loses).ToString();
		}

		public override void SetFocus (bool value)
		{
			// While IgnoreFocusable is set, focus changes, focus polling in LateUpdate and the
			// click-sound setup in Start are all skipped.
			if(!IgnoreFocusable)
			{
				base.SetFocus (value);
			}
		}

		protected override void LateUpdate ()
		{
			if(!IgnoreFocusable)
			{
				base.LateUpdate ();
			}
		}

		protected override void Start ()
		{
			if(!IgnoreFocusable)
			{
				base.Start ();
			}
		}
	}
}
