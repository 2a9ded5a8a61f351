/*
 * Runs one real-time match scene on top of the RTMListener events. Start subscribes to the
 * listener and launches CountDownStart, which exchanges server-clock ready times so every client
 * agrees on a start moment, then spawns one fighter per connected participant and runs the round
 * countdown. Update checks each frame for a last survivor, after which CheckGame shows the
 * game-over screen and Rematch can start another round. Disconnects and incoming binary messages
 * are routed to the matching fighter, and leaving the room can record a loss and loads scene 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXTEVIO.Models;
using IXTEVIO.Views;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using Participant = GooglePlayGames.BasicApi.Multiplayer.Participant;

namespace IXTEVIO.Controllers
{
	public class MultiplayerManager : MonoBehaviour
	{
		private static MultiplayerManager _instance;

		public float  SendRate = 0.1f;
		public CameraFollow GameCamera;
		public GameObject[] MalePrefabs;
		public GameObject[] FemalePrefabs;
		public HeadIndicatorUI[] HeadIndicatorUIs;
		public SpawnPoints[] SpawnEndPoints;
		public LocalSyncMono[] SyncMonList;
		public UILabel GameLabel;
		public GameObject LeaveButton;
		public GameObject GInput;
		public GameOverScreen GameOverUI;
		public SoundManager SoundManager_;
		public GameObject LeavePopup;
		public ArrowPointing ArrowPrefab;

		private bool _couldClickLeave = false;
		private bool _readyToPlay = false;
		private bool _gotAllTimes = false;
		/// <summary>
		/// Seconds to wait after the final state arrives before spawning; OnReceivedFinalState
		/// subtracts the message's travel time from it.
		/// </summary>
		private float _preDelay = 8;
		private RTMListener _rtm;
		private bool _haveAWinner;
		private bool _playing;

		public static MultiplayerManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<MultiplayerManager>();
				}
				return _instance;
			}
		}

		public List<FighterController> AllPlayersFromStarted { get; private set; }

		public List<FighterController> ConnectedPlayers { get; private set; }

		public string MyPID { get; private set; }

		public bool Won { get; private set; }

		public int NewRoundPlayerCount { get; private set; }

		private void Awake()
		{

			_instance = this;
			_rtm = RTMListener.Instance;
		}

		private void Start()
		{
			Resources.UnloadUnusedAssets();
			GC.Collect();

			// OnRecievedAllReadyState is not subscribed here but inside the CountDownStart
			// callback, after this client's own ready time is known.
			_rtm.OnILeftRoom += OnLeftRoom;
			_rtm.OnParticipantDisconnected += OnParticipantDisconnected;
			_rtm.OnNewGameMessageReceived += OnNewGameMessageReceived;
			_rtm.OnReceivedFinalState += OnReceivedFinalState;
			StartCoroutine(CountDownStart());
		}

		private void OnReceivedFinalState(float tcpTime)
		{
			// Example: with the default 8 seconds and a delta of 0.25, CountDownStart waits 7.75
			// more real seconds, so clients that received the message at different times still
			// start together.
			_preDelay -= tcpTime;
			_readyToPlay = true;
		}

		/// <summary>
		/// Picks the participant with the earliest ready time, this client included, as ServerPID;
		/// a tie with this client's own time keeps this client because the comparison is strict.
		/// </summary>
		private void OnReceivedAllReadyTimes()
		{
			if (_rtm.ReadyTimes.Count == 0)
			{
				return;
			}
			double myTime = _rtm.ReadyTime;
			var targetPId = MyPID;
			foreach (var pid in _rtm.ReadyTimes.Keys)
			{
				double otherTime = _rtm.ReadyTimes[pid];
				if (myTime > otherTime)
				{
					myTime = otherTime;
					targetPId = pid;
				}
			}
			_rtm.ServerPID = targetPId;
			_gotAllTimes = true;

			// Only the chosen client sends a second -4 message, which the others, already holding
			// all ready times, read as the final state from ServerPID; this client counts its own
			// as arriving with zero delay.
			if (_rtm.ReadyTime == myTime)
			{
				SendReadyTime(true, d =>
				{
					OnReceivedFinalState(0);
				});
			}
		}

		/// <summary>
		/// Fetches the server time, hands its seconds to afterDone first and then broadcasts them
		/// reliably in a GameState with Id -4 under key "t".
		/// </summary>
		private void SendReadyTime(bool includeRequestTime, Callback<double> afterDone)
		{
			var timer = ContinuousServerTimer.Instance;
			timer.GetCurrentServerTime(result =>
			{
				afterDone.Invoke(result.TotalSeconds);
				GameState finalState = new GameState();
				finalState.Id = -4;
				finalState["t"] = result.TotalSeconds;
				BroadcastState(true, finalState);
			}, includeRequestTime);

		}

		private IEnumerator CountDownStart()
		{
			// The callback may run after the other clients' times have already arrived, so it
			// checks GotAllReadyTimes itself before subscribing for later arrivals.
			SendReadyTime(true, d =>
			{
				_rtm.ReadyTime = d;
				if (_rtm.GotAllReadyTimes && !_gotAllTimes)
				{
					OnReceivedAllReadyTimes();
				}
				_rtm.OnRecievedAllReadyState += OnReceivedAllReadyTimes;
			});

			// Gives up after 15 seconds of scaled frame time without a final state and leaves the
			// room.
			float waitingTimeout = 15;
			while (!_readyToPlay)
			{
				waitingTimeout -= Time.deltaTime;
				if (waitingTimeout <= 0)
				{
					break;
				}
				yield return null;
			}
			if (_readyToPlay)
			{
				var time = Time.realtimeSinceStartup;
				// Counts _preDelay down in real time so a changed timeScale does not stretch the
				// synchronized wait.
				while (_preDelay > 0)
				{
					_preDelay -= Time.realtimeSinceStartup - time;
					time = Time.realtimeSinceStartup;
					yield return null;
				}

				Init();
				yield return StartCoroutine("CountDownFight");
			}
			else
			{
				GameLabel.text = "Unable to communicate with other players";
				yield return new WaitForSeconds(2);
				LeaveThisRoom();
			}

			yield return 0;
		}

		public void Init()
		{
			foreach (LocalSyncMono monoBase in SyncMonList)
			{
				monoBase.Sync();
			}
			StartCoroutine(SpawnPlayer());
		}

		/// <summary>
		/// The local fighter always uses prefab 0 of its gender array, while remote fighters share
		/// one counter starting at 1 across both arrays, so a remote male then a remote female get
		/// MalePrefabs[1] and FemalePrefabs[2]; each array and HeadIndicatorUIs must be long enough
		/// for that counter.
		/// </summary>
		private IEnumerator SpawnPlayer()
		{
			ConnectedPlayers = new List<FighterController>();
			var realtime = PlayGamesPlatform.Instance.RealTime;
			List<Participant> connectedParticipants = realtime.GetConnectedParticipants();
			Participant self = realtime.GetSelf();
			int prefabIndex = 1;
			int index = 0;
			foreach (var p in connectedParticipants)
			{
				string pID = p.ParticipantId;
				GameState initState = null;
				GameObject prefab = null;
				bool isMe = pID.Equals(self.ParticipantId);
				bool isMale = false;
				if (isMe)
				{
					isMale = UserProgress.CurrentSaved.Gender == UserGender.Male;
					prefab = isMale ? MalePrefabs[0] : FemalePrefabs[0];
				}
				else
				{
					initState = _rtm.InitStates[pID];
					// Remote gender comes from the init state key "g", defaulting to female; the
					// dictionary lookup above throws KeyNotFoundException if no init state arrived
					// from that participant.
					isMale = initState.GetInt("g", UserGender.Female) == UserGender.Male;
					if (isMale)
					{
						prefab = MalePrefabs[prefabIndex++];
					}
					else
					{
						prefab = FemalePrefabs[prefabIndex++];
					}
				}

				var parent = Instantiate<GameObject>(prefab);
				var newPlayer = parent.GetComponentInChildren<FighterController>();
				newPlayer.IsControllable = isMe;
				newPlayer.PID = pID;
				if (HeadIndicatorUIs != null && HeadIndicatorUIs.Length > 0)
				{
					newPlayer.HeadIndicator = HeadIndicatorUIs[index++];
				}
				var spawnPoint = SpawnEndPoints[UnityEngine.Random.Range(0, SpawnEndPoints.Length)];
				Vector3 minPoint = spawnPoint.StartPoint.position;
				Vector3 maxPoint = spawnPoint.EndPoint.position;
				Vector2 pos = new Vector2(UnityEngine.Random.Range(minPoint.x, maxPoint.x), minPoint.y);
				newPlayer.selfTransform.position = pos;
				if (isMe)
				{
					GameCamera.Target = newPlayer.selfTransform;
					MyPID = pID;
					newPlayer.name = UserProgress.CurrentSaved.DisplayName;
				}
				else
				{
					if (initState != null)
					{
						newPlayer.name = initState.GetString("n", p.DisplayName);
					}
					var pointer = Instantiate(ArrowPrefab);
					pointer.Target = newPlayer.Body;
					pointer.TargetCamera = GameCamera.ActualCamera;
					newPlayer.ArrowPointer = pointer;
				}
				ConnectedPlayers.Add(newPlayer);
				// One fighter is spawned per frame, and AllPlayersFromStarted is only assigned
				// after the loop, so it stays unset until every fighter exists.
				yield return new WaitForEndOfFrame();
			}
			AllPlayersFromStarted = new List<FighterController>(ConnectedPlayers);
		}

		/// <summary>
		/// Counts indicators that are active and in Normal state, so a disconnected player's
		/// indicator no longer counts toward CheckGame's threshold of one.
		/// </summary>
		private int GetActiveHeadCount()
		{
			int n = 0;
			for (int i = 0; i < HeadIndicatorUIs.Length; i++)
			{
				var head = HeadIndicatorUIs[i];
				if (head.gameObject.activeInHierarchy && head.CurrentState == HeadIndicatorUI.IndicatorState.Normal)
				{
					n++;
				}
			}
			return n;
		}

		private IEnumerator CountDownFight()
		{
			// just for know the connected players each new round
			GameLabel.gameObject.SetActive(true);
			NewRoundPlayerCount = _rtm.Realtime.GetConnectedParticipants().Count;

			// Starting at 4 and decrementing before display shows 3, 2, 1 and then Fight!, one
			// second apart, playing the sound whose index equals the number and index 0 for
			// Fight!.
			int sec = 4;
			while (sec > 0)
			{
				sec--;
				if (sec > 0)
				{
					SoundManager_.PlaySound(sec);
					GameLabel.text = sec.ToString();
				}
				else
				{
					SoundManager_.PlaySound(0);
					GameLabel.text = "Fight!";
				}
				yield return new WaitForSeconds(1);
			}
			if (!GameOverUI.gameObject.activeInHierarchy)
			{
				GameLabel.gameObject.SetActive(false);
				GInput.SetActive(true);
				LeaveButton.SetActive(true);
				_couldClickLeave = true;
				_playing = true;
			}
		}

		private IEnumerator ShowGameOver(string survivorName)
		{
			SoundManager_.PlaySound(SoundManager_.Sounds.Length - 1);
			// Stops the countdown by name, which only works because CountDownFight is also started
			// by name.
			StopCoroutine("CountDownFight");
			GameLabel.gameObject.SetActive(false);
			_couldClickLeave = false;
			yield return new WaitForSeconds(3);
			GameOverUI.Init(this);
			GameOverUI.Show(survivorName);
			SoundManager_.PlayMusic(1);    //GameOver Sound
		}

		public void CheckGame(bool checkConnected = false)
		{
			if (_haveAWinner)
			{
				return;
			}

			Won = false;
			// The default mode compares head indicators; checkConnected instead counts platform
			// participants, which Rematch uses.
			if ((!checkConnected && GetActiveHeadCount() <= 1) ||
				(checkConnected && _rtm.Realtime.GetConnectedParticipants().Count <= 1))
			{
				_playing = false;
				_haveAWinner = true;
				DXGameInput.ResetAxis();
				GInput.SetActive(false);
				HeroControllerBase master = null;
				// The last fighter in list order that is not dead becomes the survivor; if every
				// fighter is dead, master stays null and survivorName stays empty.
				foreach (FighterController entry in ConnectedPlayers)
				{
					if (!entry.Dead)
					{
						master = entry;
					}
				}

				string survivorName = string.Empty;
				if (master)
				{

					master.Win();
					if (master.IsControllable)
					{
						Won = true;

						// set achievement
						var googlePlay = PlayGamesPlatform.Instance;
						int hp = master.HP;
						// Example: with TotalHitPoint 100, the survivor needs at least 70 HP to
						// advance this achievement.
						if (hp >= Mathf.Floor(master.TotalHitPoint * 0.7f))
						{
							string achievementId = "YOUR_GRAB_IT_ACHIEVEMENT_ID";
							if (!googlePlay.GetAchievement(achievementId).IsUnlocked)
							{
								googlePlay.IncrementAchievement(achievementId, 1, null);
							}
						}
						if (!master.UseWeapon)
						{
							string achievementId = "YOUR_SO_CLEVER_ACHIEVEMENT_ID";
							if (!googlePlay.GetAchievement(achievementId).IsUnlocked)
							{
								googlePlay.IncrementAchievement(achievementId, 1, null);
							}
						}
					}
					else
					{
						Won = false;
					}
					Won = master.IsControllable;
					survivorName = master.name;
				}
				_couldClickLeave = false;
				// Restarting by name cancels a pending ShowGameOver so only one game-over sequence
				// runs.
				StopCoroutine("ShowGameOver");
				StartCoroutine("ShowGameOver", survivorName);
			}
		}

		/// <summary>
		/// Every fighter is reset, but only the local one is moved to a new random spawn position.
		/// </summary>
		public void Rematch()
		{
			for (int i = 0; i < ConnectedPlayers.Count; i++)
			{
				var player = ConnectedPlayers[i];
				player.ReUse();
				if (player.IsControllable)
				{
					var spawnPoint = SpawnEndPoints[UnityEngine.Random.Range(0, SpawnEndPoints.Length)];
					Vector3 minPoint = spawnPoint.StartPoint.position;
					Vector3 maxPoint = spawnPoint.EndPoint.position;
					Vector2 pos = new Vector2(UnityEngine.Random.Range(minPoint.x, maxPoint.x), minPoint.y);
					player.selfTransform.position = pos;
				}
			}
			GameCamera.SetFreeMode(false);
			Won = false;
			_haveAWinner = false;
			// If one or fewer participants remain connected, this ends the round at once instead
			// of counting down.
			CheckGame(true);
			if (!_haveAWinner)
			{
				StartCoroutine("CountDownFight");
			}
		}

		private void OnParticipantDisconnected(params string[] participantIds)
		{
			try
			{
				for (int j = 0; j < participantIds.Length; j++)
				{
					string participantId = participantIds[j];
					for (int i = 0; i < ConnectedPlayers.Count; i++)
					{
						FighterController player = ConnectedPlayers[i];
						if (player.PID.Equals(participantId))
						{
							// Hides the fighter's root object created in SpawnPlayer, and the
							// break right after removal keeps the loop from continuing over the
							// changed list.
							player.selfTransform.parent.gameObject.SetActive(false);
							ConnectedPlayers.Remove(player);

							player.LastDamageDealer = null;
							if (player.HeadIndicator)
							{
								// The Disconnected state takes the indicator out of
								// GetActiveHeadCount, so the next Update can end the round.
								player.HeadIndicator.SetState(HeadIndicatorUI.IndicatorState.Disconnected);
							}
							if (player.ArrowPointer)
							{
								player.ArrowPointer.Show(false);
							}
							break;
						}
					}
				}

			}
			catch (NullReferenceException)
			{

			}
		}

		private void OnLeftRoom()
		{
			// Leaving while the leave popup is open, or before the game-over screen is showing,
			// counts as a loss.
			if ((LeavePopup && LeavePopup.activeInHierarchy) || !GameOverUI.IsShowing)
			{
				var honor = UserProgress.CurrentSaved;
				UserProgress.CurrentSaved.Lives -= 1;
				honor.Lose += 1;
				if (Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn && Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
				{
					string win = honor.Win.ToString();
					for (int i = win.Length; i < 4; i++)
					{
						win = "0" + win; // 0000 win
					}
					string lose = honor.Lose.ToString();
					for (int i = lose.Length; i < 4; i++)
					{
						lose = "0" + lose; // 0000 lose
					}
					WWWForm request = new WWWForm();
					// Win and lose are zero-padded to four digits behind a leading 1; for example
					// Win 12 and Lose 3 give "1" + "0012" + "0003", posted as 100120003.
					request.AddField("score", int.Parse("1" + win + lose));
					Facebook.Unity.FB.API("/me/scores", Facebook.Unity.HttpMethod.POST, null, request);
				}
				UserProgress.Save(Time.realtimeSinceStartup);
			}
			// Scene 2 is loaded in every case, whether or not a loss was recorded.
			Application.LoadLevel(2);
		}

		/// <summary>
		/// Order values from -20 to -10 inclusive are chat bubbles; anything else goes to the
		/// fighter whose PID matches the sender.
		/// </summary>
		private void OnNewGameMessageReceived(bool reliable, string senderId, NetGameMessage message)
		{
			// bubble chat
			if (message.Order >= -20 && message.Order <= -10)
			{
				GameOverUI.ShowBubbleChat(senderId, message.Order);
			}
			else
			{
				if (ConnectedPlayers != null && ConnectedPlayers.Count > 0)
				{
					for (int i = 0; i < ConnectedPlayers.Count; i++)
					{
						var player = ConnectedPlayers[i];
						if (player.PID == senderId)
						{
							player.ProcessMessage(message);
							break;
						}
					}
				}
			}
		}

		private void OnDisable()
		{
			if (_rtm != null)
			{
				_rtm.OnILeftRoom -= OnLeftRoom;
				_rtm.OnParticipantDisconnected -= OnParticipantDisconnected;
				// Also removes the ready-time handler added in CountDownStart's callback.
				_rtm.OnRecievedAllReadyState -= OnReceivedAllReadyTimes;
				_rtm.OnNewGameMessageReceived -= OnNewGameMessageReceived;
				_rtm.OnReceivedFinalState -= OnReceivedFinalState;
			}
		}

		public void BroadcastState(bool reliable, GameState state)
		{
			_rtm.Realtime.SendMessageToAll(reliable, state.ToBytes());
		}

		private void Update()
		{
			if (LeaveButton.activeInHierarchy != _couldClickLeave)
			{
				LeaveButton.SetActive(_couldClickLeave);
			}
			if (_playing)
			{
				CheckGame();
			}
		}

		public void LeaveThisRoom()
		{
			_couldClickLeave = false;
			// Unsubscribing first keeps the platform's own left-room callback from running
			// OnLeftRoom a second time after the direct call below.
			_rtm.OnILeftRoom -= OnLeftRoom;
			if (_rtm.Realtime.IsRoomConnected())
				_rtm.Realtime.LeaveRoom();
			OnLeftRoom();
		}

		/// <summary>
		/// Leaves without recording a loss or loading a scene, since OnLeftRoom is unsubscribed and
		/// never called.
		/// </summary>
		public void LeaveThisRoomWithoutLoadLevel()
		{
			_rtm.OnILeftRoom -= OnLeftRoom;
			if (_rtm.Realtime.IsRoomConnected())
			{
				_rtm.Realtime.LeaveRoom();
			}
		}

		public void OnLeaveButtonClicked()
		{
			if (LeavePopup)
			{
				LeavePopup.SetActive(true);
				_couldClickLeave = false;
				GInput.SetActive(false);
			}
		}

		public void OnCancelButtonClicked()
		{
			_couldClickLeave = true;
			GInput.SetActive(true);
			if (LeavePopup)
			{
				LeavePopup.SetActive(false);
			}
		}

		private void OnApplicationPause(bool pause)
		{
			// On resuming, a still-connected room is abandoned through LeaveThisRoom, which
			// records a loss unless the game-over screen is showing.
			if (!pause)
			{
				if (_rtm.Realtime.IsRoomConnected())
				{
					StopAllCoroutines();
					LeaveThisRoom();
				}
			}
		}

		public void Reset()
		{
			SoundManager_.PlayMusic(0);	// Background
		}
	}
}
