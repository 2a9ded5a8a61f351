/*
 * Runs the matchmaking lobby. Enabling it starts a quick match sized by the mode from SetMode
 * while tips rotate. When the RTM listener reports a connected room, a coroutine waits, broadcasts
 * the player's initial state, shows map voting, counts down and loads the voted level. Once all
 * initial states arrive, each participant's slot is filled by gender. The back key leaves the room
 * only before the lobby view appears, and leaving the room returns to the previous popup.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames.BasicApi.Multiplayer;
using IXTEVIO.Controllers;
using System.Collections.Generic;
using IXTEVIO.Models;
using IXTEVIO.Managers;

namespace IXTEVIO.Views
{
	public class LobbyPopup : DXPopup
	{
		public UserInfoUI[] MaleUserInfoUIs;
		public UserInfoUI[] FemaleUserInfoUIs;
	
		public VoteMapPanel MapSelectionPanel;
		public UILabel StatusLabel;
		public UILabel TipLabel;

		public GameObject waitingUIGroup;
		public GameObject lobbyUIGroup;
	
		private uint _mode;
		private RTMListener _rtm;
	
		void OnEnable()
		{
			// OnEnable runs before Start on first activation, so _rtm is already set when Start
			// subscribes to its events.
			_rtm = RTMListener.Instance;
		
			for (int i = 0; i < MaleUserInfoUIs.Length; i++)
			{
				MaleUserInfoUIs[i].gameObject.SetActive(false);
				FemaleUserInfoUIs[i].gameObject.SetActive(false);
			}
		
			lobbyUIGroup.SetActive(false);
			waitingUIGroup.SetActive(true);
		
			LoadingIndicator.Show();
			StartCoroutine(FindMatch());
		}
	
	
		IEnumerator FindMatch()
		{
			string[] tips = new string[]{"Don't forget to have FUN while playing this game. Don't RAGE quit when you're losing!", 
				"Here is the tip to have fun, invite your friends to join the fight.",
				"If you are a gentle man, you shouldn't hit the girl. However, the rule doesn't apply here...",
				"Don't get cocky just because won a match or two, you'll get your ass kicked in the next round...",
				"All characters in this game are specialy trained by us. So don't be surprise if their heads still intact after being chopped by an axe and katana...",
				"Don't forget to like and share this game if you want to save the world! Kidding...",
				"Please rate and review this game, so we could make the world a better place...",
				"Axe or Missile. Don't be fool, Grab the axe!",
				"If you meet someone who can teleport and took no damage when hit by a missile, CONGRATULATION!, you fight with the god!",
				"First things first, secure a weapon. Easy win! Easy life!",
				"Staying at home and playing video games is much better than go out with ERROR #404 girlfriend",
				"Donate your money to charity is much worth than buying drug! Just saying!",
				"Did you know? Cambodia has a lot of ancient temples and Angkor wat is one of the world 7 wonders...",
				"\"Sur sdey!\" means \"Hello!\" or \"Hi!\" in Khmer",
				"Recycle Bin is made for HUMAN to use not for ANIMAL. Don't be that ANIMAL!",
				"Sometime if searching takes longer than 90s, you many need to exit and find match again",
				"Let's be fare, this game is free, so please watch Ads to support us",
				"Don't fight alone, invite your friends to join and fight together",
				"Did you know this game also support GamePad?",
				"Remember: To win the fight, wrath alone won't help much. You need a strategy",
				"4G or WiFi is prefered over 3G. If you got G, don't fight"
			};
		
		
		
			TipLabel.text = tips[UnityEngine.Random.Range(0, tips.Length)];
		
			yield return new WaitForSeconds(1);
		
			try{
				var realtime = GooglePlayGames.PlayGamesPlatform.Instance.RealTime;
				// Modes 0, 1 and 2 ask for 1, 2 and 3 opponents; for mode 2 the minimum is 2 and
				// the maximum is 3. The variant adds the game's revision number, e.g. mode 1 at
				// revision 5 gives 6.
				uint minOpponents = _mode == 0 ? 1u : _mode == 1 ? 2u : 3u;
				var gameMode = _mode + (uint)DXGameManager.Instance.GameRevisionNumber;
				realtime.CreateQuickGame(minOpponents == 3 ? 2u : minOpponents, minOpponents, gameMode, _rtm);
			} catch(System.NullReferenceException ex) {
			}
			yield return new WaitForSeconds(1);
			TipLabel.text = tips[UnityEngine.Random.Range(0, tips.Length)];
		
		}
	
		void Start()
		{
			_rtm.OnConnectedToRoom += OnConnectedToRoom;
			_rtm.OnILeftRoom += OnLeftRoom;
			_rtm.OnReceivedAllInitStates += RTMListener_OnReceivedAllInitStates;
		}

		void RTMListener_OnReceivedAllInitStates()
		{
			LoadingIndicator.Show(false, true, false);
			var participants = _rtm.Realtime.GetConnectedParticipants();
			int index = -1;
			for (int i = 0; i < participants.Count; i++) {
				var p = participants[i];
				if(p.ParticipantId != _rtm.Realtime.GetSelf().ParticipantId) {
					// Each other player takes the slot at their own participant index. The slot is
					// male or female by the "g" value in their initial state (female if absent),
					// and shows their "n" name.
					GameState gs = _rtm.InitStates[p.ParticipantId];

					var isMale = gs.GetInt("g",UserGender.Female) == UserGender.Male;
					
					var infoUI = isMale ? MaleUserInfoUIs[i] : FemaleUserInfoUIs[i];
					infoUI.gameObject.SetActive (true);
					infoUI.SetDisplay (gs.GetString ("n", infoUI.DisplayName), gs);
				} else {
					index = i;
				}
			}
			// The local player's slot uses the index found in the loop and uses local progress
			// rather than a received state.
			var user = UserProgress.CurrentSaved;
			var isThisMale = user.Gender == UserGender.Male;
			
			var selfInfoUI = isThisMale ? MaleUserInfoUIs[index] : FemaleUserInfoUIs[index];
			selfInfoUI.gameObject.SetActive (true);
			selfInfoUI.SetDisplay2 (user.DisplayName);
		}

		private void OnLeftRoom()
		{
			// Returns to the previous popup only if this popup is still showing and has a manager.
			if (IsShowing && Manager)
			{
				Manager.MoveBackToPreviousPopup();
			}
		
		}
	
		public override void OnBackKeyPressed()
		{
			try{
				// Once the lobby view is showing, the back key is ignored and the match goes
				// ahead.
				if (lobbyUIGroup.activeInHierarchy) return;
			
				LoadingIndicator.Hide();
				_rtm.Realtime.LeaveRoom();
			} catch(System.NullReferenceException ex) {
			}
		}
	
		private void OnConnectedToRoom(System.Collections.Generic.List<GooglePlayGames.BasicApi.Multiplayer.Participant> connectedParticipants)
		{
			// A null or empty participant list is treated like the back key, leaving the room.
			if (connectedParticipants != null && connectedParticipants.Count > 0)
			{
				StartCoroutine(LoadLevelAndCountDown());
			}
			else
				OnBackKeyPressed();
		}
	
		public void SetMode(uint mode)
		{
			// FindMatch reads this value, so it must be set before the popup is enabled, as the
			// mode buttons do.
			_mode = mode;
		}

		IEnumerator LoadLevelAndCountDown()
		{
			float t = 0;
		
			// Waits just over four seconds of unscaled time, so a zero time scale does not stall
			// the lobby.
			while (t <= 4f)
			{
				t += Time.unscaledDeltaTime;
				yield return null;
			}
		
			waitingUIGroup.SetActive(false);
			lobbyUIGroup.SetActive(true);
			StatusLabel.text = "Loading User profile...";
			MapSelectionPanel.gameObject.SetActive(true);
		
			// Sends this player's initial state to all participants as a reliable message.
			_rtm.Realtime.SendMessageToAll(true, UserProgress.CurrentSaved.GetInitializationState().ToBytes());
		
			t = 0;
			while (t <= 4f)
			{
				t += Time.unscaledDeltaTime;
				yield return null;
			}
			MapSelectionPanel.gameObject.SetActive(false);
			t = 0;
			int sec = 4;
			StatusLabel.text = "Fight will start in " + sec;
			// Counts down from 4 to 0, lowering sec after each accumulated second.
			while (sec > 0)
			{
				t += Time.unscaledDeltaTime;
				if (t >= 1)
				{
					t = 0;
					sec -= 1;
					StatusLabel.text = "Fight will start in " + sec;
				}
				yield return null;
			}
		

			// The map scene follows the current scene, offset by the winning vote; e.g. current
			// scene 1 with vote 2 loads scene 4.
			Application.LoadLevel(Application.loadedLevel + 1 + MapSelectionPanel.HighestVote);
			yield return 0;
		}
	
		void OnDestroy()
		{
			
			if (_rtm != null)
			{
				_rtm.OnConnectedToRoom -= OnConnectedToRoom;
				_rtm.OnILeftRoom -= OnLeftRoom;
				_rtm.OnReceivedAllInitStates -= RTMListener_OnReceivedAllInitStates;
			}
		}
	}
}
