/*
 * Runs the end-of-match screen for a multiplayer round. Init must run first to bind the manager
 * and give each started player a character slot and chat bubble. Show then activates the object,
 * and its OnEnable switches to the event camera and starts CountDownRematch. That coroutine works
 * out rewards, updates saved progress, labels, achievements and the posted score, then counts down
 * and either rematches or leaves the room. Quick chat and reward videos feed back through
 * ShowBubbleChat and UpdateExtraAndTotalMoneyLabels while the screen is up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq;

namespace IXTEVIO.Views
{
	public class GameOverScreen : MonoBehaviour
	{
		public UserInfoUI[] CharacterUIs;
		public BubbleChat[] BubbleChats;
		public GameObject[] UserInfoUIs;
		public RewardPopup RewardPopup;
		public GameObject BlackScreen;
		public UILabel CountDownUILabel;
		public UILabel ReceivedMoneyLabel;
		public UILabel TotalMoneyLabel;
		public UILabel LivesLabel;
		public UILabel TitleLabel;
		public ChatButtonScrollView ChatbuttonScrollView;
		public GameObject ExitButton;
		public GameObject AdsButton;
		public Camera EventCamera;
		/// <summary>
		/// Gets or sets a value indicating whether this instance is showing.
		/// </summary>
		/// <value><c>true</c> if this instance is showing; otherwise, <c>false</c>.</value>
		public bool IsShowing { get; set; }
		
		/// <summary>
		/// The count down rematch duration.
		/// </summary>
		public int CountDownRematchDuration = 15;

		/// <summary>
		/// Offset between the chat button codes and the network message codes.
		/// </summary>
		const int FastChatCodeOffset = 20;
		
		/// <summary>
		/// The _manager.
		/// </summary>
		Controllers.MultiplayerManager _manager;
		/// <summary>
		/// The name of the winner.
		/// </summary>
		string winnerName;
		/// <summary>
		/// The _rematchable.
		/// </summary>
		bool _rematchable = true;

		void Start()
		{
			AdColony.OnV4VCResult += this.OnV4VCResult;
		}

		/// <summary>
		/// Credits a successful rewarded video by adding the reward to saved money and saving. The
		/// increment flag makes the received-money counter continue from its current value instead
		/// of restarting.
		/// </summary>
		void OnV4VCResult(bool success, string cName, int reward)
		{
			if (!success)
				return;
			var saved = Models.UserProgress.CurrentSaved;
			saved.Money += reward;
			Models.UserProgress.Save(Time.realtimeSinceStartup, null);
			RewardPopup.Show(reward);
			this.UpdateExtraAndTotalMoneyLabels(reward,true,2f);
		}

		void OnDestroy()
		{
			AdColony.OnV4VCResult -= this.OnV4VCResult;
		}

		/// <summary>
		/// Init the specified manager.
		/// </summary>
		/// <param name="manager">Manager.</param>
		public void Init(Controllers.MultiplayerManager manager)
		{
			_manager = manager;
			
			var dic = RTMListener.Instance.InitStates;
			
			for (int i = 0; i < manager.AllPlayersFromStarted.Count; i++)
			{
				var fighter = manager.AllPlayersFromStarted[i];

				UserInfoUI ui = null; 
				
				// CharacterUIs holds the male model for seat i at index i and the female model at
				// i + 4, so seat 1 uses slot 1 or slot 5.
				if (fighter.IsMale)
				{
					ui = CharacterUIs[i];
				}
				else
				{
					ui = CharacterUIs[i + 4];
				}
				
				var bubble = BubbleChats[i];
				
				var player = manager.AllPlayersFromStarted[i];
				
				ui.gameObject.SetActive(true);
				UserInfoUIs[i].SetActive(true);
				// Tying the bubble to the player's id is what lets ShowBubbleChat send incoming
				// messages to this seat.
				bubble.OwnerPID = player.PID;
				
				if (dic.ContainsKey(player.PID))
				{
					ui.SetDisplay(player.name, dic[player.PID]);
				}
				else
				{
					ui.SetDisplay2(player.name);
					
					// The player without an initial state is the local one, its ui is kept for update level UI
					MyUserInfoUI = ui;
				}
			}
		}
		
		/// <summary>
		/// Shows the bubble chat.
		/// </summary>
		/// <param name="senderId">Sender identifier.</param>
		/// <param name="msgCode">Message code.</param>
		public void ShowBubbleChat(string senderId, int msgCode)
		{
			// Network codes are the button code minus FastChatCodeOffset, so adding it back gives
			// the message index. Button 3 is sent as -17 and shown as Messages[3]. Codes outside
			// the list are ignored.
			var messageIndex = FastChatCodeOffset + msgCode;
			if (messageIndex < 0 || messageIndex >= ChatbuttonScrollView.Messages.Count())
			{
				return;
			}

			for (int i = 0; i < BubbleChats.Length; i++)
			{
				var bubble = BubbleChats[i];
				
				// Only the first bubble owned by the sender shows the text. A sender with no
				// bubble gets nothing.
				if (bubble.OwnerPID == senderId)
				{
					var text = ChatbuttonScrollView.Messages[messageIndex];
					bubble.Show(text);
					break;
				}
			}
		}
		
		/// <summary>
		/// Shows the specified winner.
		/// </summary>
		/// <param name="winner">Winner.</param>
		public void Show(string winner)
		{
			// Activating runs OnEnable, which starts CountDownRematch. That coroutine waits one
			// frame before reading winnerName, so the assignment below still reaches it.
			gameObject.SetActive(true);
			IsShowing = true;
			winnerName = winner;
			
			for (int i = 0; i < BubbleChats.Length; i++)
			{
				var bubble = BubbleChats[i];
				bubble.gameObject.SetActive(false);
			}

			AdsButton.SetActive(AdsManager.HasRewardVideo());
		}

		/// <summary>
		/// _send good message.
		/// </summary>
		bool _sendGoodMessage;

		/// <summary>
		/// Sends the game message.
		/// </summary>
		/// <param name="msgCode">Message code.</param>
		public void SendGameMessage(int msgCode)
		{
			// increase player's gg achievement : The Great Body Buddy
			if(!_sendGoodMessage)
			{
				// Only the first message with code 0 or 1 counts toward the achievement. After
				// that, _sendGoodMessage stays set for the life of this component.
				if(msgCode == 0 || msgCode == 1)
				{
					_sendGoodMessage = true;

					var ggPlay = GooglePlayGames.PlayGamesPlatform.Instance;
					var achievementID = "ACHIEVEMENT_GREAT_BODY_BUDDY_ID";
					var arch = ggPlay.GetAchievement(achievementID);
					if(!arch.IsUnlocked)
					{
						ggPlay.IncrementAchievement(achievementID,1,null);
					}
				}
			}

			// The message goes reliably to all peers, and the local bubble is shown directly with
			// the same offset code.
			var msg = new NetGameMessage(msgCode - FastChatCodeOffset);
			RTMListener.Instance.Realtime.SendMessageToAll(true, msg.SerializeToBytes());
			ShowBubbleChat(_manager.MyPID, msgCode - FastChatCodeOffset);
		}

		/// <summary>
		/// Raises the message button clicked event.
		/// </summary>
		public void OnMessageButtonClicked(FocusableUI sender)
		{
			// Get message code from sender's name
			int msgCode = int.Parse(sender.name);
			
			SendGameMessage(msgCode);
		}

		/// <summary>
		/// Raises the ads button clicked event.
		/// </summary>
		public void OnAdsButtonClicked()
		{
			// Leaving the room and clearing _rematchable make the countdown loop stop on its next
			// tick with the disconnected text instead of rematching.
			_manager.LeaveThisRoomWithoutLoadLevel();
			AdsButton.SetActive(false);
			_rematchable = false;
			AdsManager.ShowRewardVideo();
		}

		/// <summary>
		/// Raises the chat button clicked event.
		/// </summary>
		public void OnChatButtonClicked()
		{
			ChatbuttonScrollView.ShowOrHide();
		}

		
		void OnEnable()
		{
			// Relies on Init having set _manager. The game camera is switched off while the black
			// screen and the solid-colour event camera cover the view, and OnDisable undoes each
			// step.
			BlackScreen.SetActive(true);
			_manager.GameCamera.ActualCamera.enabled = false;
			EventCamera.clearFlags = CameraClearFlags.SolidColor;

			if(ExitButton)
			{
				ExitButton.SetActive(true);
			}

			StartCoroutine(CountDownRematch());
		}

		void OnDisable()
		{
			// A null reference during restoring is caught and ignored, and the remaining steps are
			// skipped.
			try
			{
				EventCamera.clearFlags = CameraClearFlags.Depth;
				BlackScreen.SetActive(false);
				RewardPopup.Hide();
				_manager.GameCamera.ActualCamera.enabled = true;
			}
			catch (System.NullReferenceException)
			{
				
			}
		}

		void Update()
		{
			// When fewer than two players are still connected, the exit button comes back even if
			// the countdown hid it.
			if(ExitButton && !ExitButton.activeInHierarchy && _manager.ConnectedPlayers.Count < 2)
			{
				ExitButton.SetActive(true);
			}
			
			// Escape leaves the room only while the exit button is visible and no reward popup is
			// open.
			if(!RewardPopup.IsShowing && Input.GetKeyDown(KeyCode.Escape) && ExitButton.activeInHierarchy)
			{
				_manager.LeaveThisRoom();
			}
		}

		private UserInfoUI MyUserInfoUI;

		/// <summary>
		/// Counts the down rematch.
		/// </summary>
		/// <returns>The down rematch.</returns>
		IEnumerator CountDownRematch()
		{
			// Waits one frame so Show can finish setting winnerName and IsShowing after the
			// activation that started this coroutine.
			yield return null;

			var saved = Models.UserProgress.CurrentSaved;

			try
			{
				_rematchable = true;
				TotalMoneyLabel.text = saved.Money.ToString();
				
				var win = _manager.Won;
				// mode is the number of opponents, so a four-player match gives 3.
				ObscuredInt mode = _manager.AllPlayersFromStarted.Count - 1;
				ObscuredInt exp = 0;
				ObscuredInt money = 0;

				int killCounts = 0;
				// A kill is any started player whose last damage came from the local player.
				for(int i = 0; i < _manager.AllPlayersFromStarted.Count; i++)
				{
					var player = _manager.AllPlayersFromStarted[i];
					if(_manager.MyPID == player.LastDamageDealer)
					{
						killCounts ++;
					}
				}

				// Example with two kills in a four-player match: a win gives money 30 + 20 + 3 *
				// 10 = 80 and exp 30 + 3 * 20 = 90, and a loss gives money 50 and exp 30 + 5 * 3 =
				// 45.
				money = 30 + killCounts * 10;
				exp = killCounts * 15;

				if (win)
				{
					saved.Win += 1;
					exp += mode * 20;
					money += mode * 10;
					TitleLabel.text = "YOU WIN!";
					_manager.SoundManager_.PlaySound(4);
				}
				else
				{
					TitleLabel.text = "YOU LOSE!";
					_manager.SoundManager_.PlaySound(5);
					exp =exp + 5* mode;
					saved.Lose = saved.Lose + 1;
					saved.Lives = Mathf.Max(0, saved.Lives - 1);
					// A LoseLifeTime of -1 means no loss time is recorded yet, so only that case
					// stores one. It uses the server time, or the timer's last result if the
					// request reports an error, and saves inside the callback.
					if (saved.LoseLifeTime == -1)
					{
						var timer = Controllers.ContinuousServerTimer.Instance;
						
						if (timer)
						{
							timer.GetCurrentServerTime(result =>
							{
								if (string.IsNullOrEmpty(result.Error))
								{
									saved.LoseLifeTime = result.TotalSeconds;
								}
								else
								{
									saved.LoseLifeTime = timer.LastRequestResult.TotalSeconds;
								}
								Models.UserProgress.Save(Time.realtimeSinceStartup, null);
							}, true);
						}
					}
				}
				
				if (LivesLabel)
				{
					LivesLabel.text = saved.Lives.ToString();
				}
				saved.Money += money;
				if(MyUserInfoUI)
				{
					// The exp for this match is shown before it is added to the stored exp.
					MyUserInfoUI.SetDisplayEXP(exp);
				}
				exp += saved.EXP;
				// The threshold adds 125 for every full ten levels: level 5 needs 500 and level 12
				// needs 1200 + 125 = 1325. Reaching it raises the level by one and resets exp to
				// 0, dropping any surplus.
				var requireEXP = (int)saved.Level * 100 + (int)saved.Level / 10 * 125;
				if (exp >= requireEXP)
				{
					saved.Level = saved.Level + 1;
					saved.EXP = 0;
				}
				else
				{
					saved.EXP = exp;
				}

				Models.UserProgress.Save(Time.realtimeSinceStartup, null);	
				// After 2 seconds the received amount counts down to zero while the total climbs
				// to the saved money.
				UpdateExtraAndTotalMoneyLabels((int)money,false,2f);

				for (var i = 0; i < CharacterUIs.Length; i++)
				{
					var ch = CharacterUIs[i];
					// Win or lose animations are chosen by matching display names against the
					// winner passed to Show.
					if(ch.DisplayName == winnerName)
					{
						ch.SetAnimatorTrigger("Win");
					}
					else
					{
						ch.SetAnimatorTrigger("Lose");
					}
				}

				// google play achievement
				var ggPlay = GooglePlayGames.PlayGamesPlatform.Instance;
				// win increment
				string aId = mode > 1 ? "ACHIEVEMENT_CONTENDER_ID" : "ACHIEVEMENT_FIRST_WIN_ID";
				// With more than one opponent the win counts toward the contender achievement,
				// otherwise toward first win. It is only incremented on a win and while the
				// achievement is still locked.
				var arch = ggPlay.GetAchievement(aId);
				if(win && !arch.IsUnlocked)
				{
					ggPlay.IncrementAchievement(aId,1,null);
				}
				
				// facebook score
				if(Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn && 
					Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
				{
					// The posted score packs both counts into one integer: a leading 1, then wins
					// and losses each padded to four digits. For example, 12 wins and 3 losses
					// give 100120003. The leading 1 keeps the zeros in front of the wins when
					// parsed.
					var w = saved.Win.ToString();
					for(int i = w.Length; i < 4; i++)
					{
						w = "0" + w;
					}
					var l = saved.Lose.ToString();
					for(int i = l.Length; i < 4; i++)
					{
						l = "0" + l;
					}

					var form = new WWWForm();
					form.AddField("score", int.Parse("1" + w + l));
					Facebook.Unity.FB.API("/me/scores", Facebook.Unity.HttpMethod.POST, null, form);
				}
			}
			catch (System.NullReferenceException)
			{
			}
			
			yield return new WaitForSeconds(1f);
			
			var t = CountDownRematchDuration;
			
			// A rematch is only tried when at least one life is left.
			bool rematchable = saved.Lives > 0;
			while (rematchable && t > 0)
			{
				try
				{
					// t is lowered before it is shown, so the default of 15 shows 14 down to 0,
					// one number per second.
					t--;
					
					if (CountDownUILabel)
					{
						CountDownUILabel.text = "Rematch in " + t;
					}
					
					// If fewer than two players are connected or the ad button was pressed, the
					// countdown ends without a rematch.
					if (_manager.ConnectedPlayers.Count < 2 || !_rematchable)
					{
						if (CountDownUILabel)
						{
							CountDownUILabel.text = "All players have been disconnected";
						}
						rematchable = false;
						break;
					}

					// In the last three seconds the exit and ad buttons are hidden while at least
					// two players remain.
					if(t <= 3 && _manager.ConnectedPlayers.Count >= 2)
					{
						ExitButton.SetActive(false);
						AdsButton.SetActive(false);
					}
					
				}
				catch (System.NullReferenceException)
				{
				}
				
				yield return new WaitForSeconds(1f);
			}
			
			try
			{
				// If the countdown ran out, this rematches and hides the screen. If it stopped for
				// lack of lives, it leaves the room. If it stopped because of disconnects, it does
				// nothing more here.
				if (rematchable)
				{
					IsShowing = false;
					_manager.Rematch();
					gameObject.SetActive(false);
				}
				else if (saved.Lives <= 0)
				{
					if (CountDownUILabel)
					{
						CountDownUILabel.text = "You've ran out of lives. Can not rematch!";
					}
					
					if (_manager)
					{
						_manager.LeaveThisRoomWithoutLoadLevel();
					}
				}
			}
			catch (System.NullReferenceException)
			{
			}
		}

		/// <summary>
		/// Moves target from current to destination by 2 per frame, then sets the exact destination
		/// because stepping can overshoot: 0 to 5 shows 2, 4, 6 and then 5. The received-money
		/// label shows "+current" during the delay and is cleared at the end.
		/// </summary>
		private IEnumerator UpdateNumber(int current, int destination, UILabel target, float delay)
		{
			var extraLabel = target == ReceivedMoneyLabel;
	        if (extraLabel)
	        {
	            target.text = "+" + current;
	        }
	        else
	        {
	            target.text = current.ToString();
	        }

			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}

	        bool done = false;
	        int diff = destination - current;
	        int step = (diff < 0) ? -2 : 2; // adjust speed here
			target.text = current.ToString();

	        while (!done)
	        {
				// change "current" by "step" amount
				current += step;

				target.text = current.ToString();
				done = ((step < 0 && current <= destination)) || ((step > 0 && current >= destination));

				yield return null;  // wait until next frame
			}
	        if (extraLabel)
	        {
	            target.text = string.Empty;
	        }
	        else
	        {
				target.text = destination.ToString();
	        }
		}

		Coroutine _t1, _t2;
		public void UpdateExtraAndTotalMoneyLabels(int extraMoney,bool increment, float delay = 0)
		{
			int gainMoney = extraMoney;
			int currentMoney = 0;
			if(increment)
			{
				// In increment mode the counter resumes from what the received label shows, and
				// TryParse leaves 0 for empty text. TotalMoneyLabel must hold a plain integer, or
				// int.Parse throws.
				int.TryParse(ReceivedMoneyLabel.text,out currentMoney);
			}
			var moneyDisplayed = int.Parse(TotalMoneyLabel.text);

			// Running counters are stopped first so two coroutines never write to the same label.
			if(_t1 != null)
			{
				StopCoroutine(_t1);
			}

			if(_t2 != null)
			{
				StopCoroutine(_t2);
			}

            _t1 = StartCoroutine(UpdateNumber(currentMoney + gainMoney,0,ReceivedMoneyLabel,delay));
			_t2 = StartCoroutine(UpdateNumber(moneyDisplayed,Models.UserProgress.CurrentSaved.Money,TotalMoneyLabel,delay));
		}
	}
}
