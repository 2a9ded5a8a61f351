/*
 * Turns the Google Play Games real-time callbacks into events for the match scene and keeps the
 * per-room data the start handshake needs. Byte messages starting with '{' are parsed as JSON
 * GameStates. Id -2 init states are stored per sender. Reliable Id -4 messages first fill
 * ReadyTimes and, once every other participant has reported, are read from ServerPID as the final
 * start signal. Other states are forwarded as they are, and all other non-empty messages are
 * decoded into a NetGameMessage.
 */
using System;
using System.Collections.Generic;
using IXTEVIO.Controllers;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using Participant = GooglePlayGames.BasicApi.Multiplayer.Participant;

public class RTMListener : RealTimeMultiplayerListener
{
	public static RTMListener _instance;

	public event Callback OnILeftRoom;
	public event CallbackParams<string> OnParticipantDisconnected;
	public event Callback<bool, string, GameState> OnNewGamestateReceived;
	public event Callback<bool, string, NetGameMessage> OnNewGameMessageReceived;
	public event Callback<List<Participant>> OnConnectedToRoom;
	public event Callback<string, GameState> OnReceivedNewInitState;
	public event Callback OnReceivedAllInitStates;
	public event Callback OnRecievedAllReadyState;
	public event Callback<float> OnReceivedFinalState;

	public Dictionary<string, GameState> InitStates = new Dictionary<string, GameState>();
	public Dictionary<string, double> ReadyTimes = new Dictionary<string, double>();

	/// <summary>
	/// One object is reused and passed to handlers for every binary message.
	/// </summary>
	private NetGameMessage _currentMessage = new NetGameMessage();

	public static RTMListener Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new RTMListener();
			}
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}

	public IRealTimeMultiplayerClient Realtime
	{
		get
		{
			return GooglePlayGames.PlayGamesPlatform.Instance.RealTime;

		}
	}

	public string ServerPID { get; set; }

	public bool GotAllReadyTimes
	{
		get
		{
			// The connected list includes this client, so four participants are complete with
			// three stored times.
			return ReadyTimes.Count == (Realtime.GetConnectedParticipants().Count - 1);
		}
	}
	public double ReadyTime { get; set; }

	public void OnLeftRoom()
	{
		if (OnILeftRoom != null)
		{
			OnILeftRoom();
		}
	}

	public void OnParticipantLeft(Participant participant)
	{
	}

	public void OnPeersConnected(string[] participantIds)
	{
	}

	public void OnPeersDisconnected(string[] participantIds)
	{
		try
		{
			if (OnParticipantDisconnected != null)
			{
				OnParticipantDisconnected(participantIds);
			}
		}
		catch (NullReferenceException)
		{

		}
	}

	public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
	{
		if (data != null && data.Length > 0 && data[0] == '{')
		{
			GameState gstate = new GameState();
			gstate.Init(data, false);
			if (gstate.Id == -2)
			{
				InitStates[senderId] = gstate;
				if (OnReceivedNewInitState != null)
				{
					OnReceivedNewInitState(senderId, gstate);
				}
				// Fires when every other participant has an init state; a repeated sender
				// overwrites its entry and does not count twice.
				if (InitStates.Keys.Count == Realtime.GetConnectedParticipants().Count - 1 && OnReceivedAllInitStates != null)
				{
					OnReceivedAllInitStates();
				}
			}
			else if (gstate.Id == -4 && isReliable)
			{
				if (!GotAllReadyTimes)
				{
					ReadyTimes[senderId] = double.Parse(gstate["t"].ToString());
					// The event fires only on the message that completes the set.
					if (GotAllReadyTimes)
					{
						if (OnRecievedAllReadyState != null)
						{
							OnRecievedAllReadyState();
						}
					}

				}
				else if (senderId == ServerPID)
				{
					// Example: a final state stamped 100.0 and a local server time of 100.3 yield
					// a delta of 0.3 seconds, which MultiplayerManager subtracts from its
					// pre-start delay.
					double finalStateTime = double.Parse(gstate["t"].ToString());
					ContinuousServerTimer timer = ContinuousServerTimer.Instance;
					timer.GetCurrentServerTime(result =>
					{
						double currentTime = result.TotalSeconds;
						float delta = (float)(currentTime - finalStateTime);
						if (OnReceivedFinalState != null)
						{
							OnReceivedFinalState(delta);
						}
					}, true);
				}
			}
			else
			{
				// Unreliable Id -4 messages also end up here as ordinary game states.
				if (OnNewGamestateReceived != null)
				{
					OnNewGamestateReceived(isReliable, senderId, gstate);
				}
			}

		}
		else if (data != null && data.Length > 0)
		{
			if (_currentMessage == null)
			{
				_currentMessage = new NetGameMessage();
			}
			_currentMessage.Deserialize(data);
			if (OnNewGameMessageReceived != null)
			{
				OnNewGameMessageReceived(isReliable, senderId, _currentMessage);
			}
		}
	}

	public void OnRoomConnected(bool success)
	{
		List<Participant> participants = null;
		// Both dictionaries are replaced on every connection attempt so data from an earlier room
		// is not reused; on failure handlers receive a null list.
		InitStates = new Dictionary<string, GameState>();
		ReadyTimes = new Dictionary<string, double>();
		if (success)
		{
			participants = Realtime.GetConnectedParticipants();
		}
		if (OnConnectedToRoom != null)
		{
			OnConnectedToRoom(participants);
		}
	}

	public void OnRoomSetupProgress(float percent)
	{

	}
}
