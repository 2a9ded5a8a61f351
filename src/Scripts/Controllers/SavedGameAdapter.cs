/*
 * Keeps one Play Games snapshot for reading and writing the player's progress. ReadSavedGame and
 * WriteSavedGame set _mode and open the snapshot. The shared open callback then branches on _mode:
 * it either reads bytes into a new UserProgress or commits the current progress with added play
 * time. Opened metadata is cached and reused while it stays open. After a successful read or
 * commit, the snapshot is reopened in a mode that does neither, ready for the next call. Results
 * reach callers only through the four Callback fields.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using IXTEVIO.Models;
using GooglePlayGames.BasicApi;

namespace IXTEVIO.Controllers
{
	public class SavedGameAdapter
	{
		private ISavedGameMetadata _openedMeta;
		private ISavedGameClient _client;
		/// <summary>
		/// 0 reads and 1 writes; OpenSavedGame(true) sets -1, so the reopen after a read or commit
		/// does neither.
		/// </summary>
		private int _mode;
		private float _lastSavedTime;
	
		//mode 0 - read
		//mode 1 - write
	
		public Callback OnWriteSavedGameCompleted;
		public Callback OnReadSavedGameCompleted;
		public Callback OnWriteSavedGameFailed;
		public Callback OnReadSavedGameFailed;
	
		public SavedGameAdapter()
		{
			_client = PlayGamesPlatform.Instance.SavedGame;
		}
	
		public void OpenSavedGame(bool leaveOpen = false)
		{
			_mode = leaveOpen ? -1 : _mode;
		
			// Cached metadata is reused only while it is still open; otherwise the client opens
			// the snapshot and picks the copy with the longest playtime on conflict.
			if (_openedMeta == null || !_openedMeta.IsOpen)
			{
				_client.OpenWithAutomaticConflictResolution("dx-saved", DataSource.ReadCacheOrNetwork,
				                                            ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);
			}
			else
				OnSavedGameOpened(SavedGameRequestStatus.Success, _openedMeta);
		}
	
		public void WriteSavedGame()
		{
			_mode = 1;
			var user = UserProgress.CurrentSaved;
			// Nothing is written when there is no progress or it has no changes.
			if (user == null || !user.IsDirty)
				return;
		
			OpenSavedGame();
		}
	
		public void ReadSavedGame()
		{
			_mode = 0;
			OpenSavedGame();
		}	
	
		private void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata meta)
		{
			if (status != SavedGameRequestStatus.Success)
			{
				if (_mode == 0 && OnReadSavedGameFailed != null)
					OnReadSavedGameFailed();
				else if (_mode == 1 && OnWriteSavedGameFailed != null)
					OnWriteSavedGameFailed();
				return;
			}

			_openedMeta = meta;
		
			if (_mode == 0)
			{
				_client.ReadBinaryData(_openedMeta, OnSavedGameRead);
			}
			else if (_mode == 1)
			{
				// Adds the real seconds since the previous commit (since startup on the first
				// commit) to the stored total; e.g. 30 s on top of 2 h commits 2 h 0 min 30 s.
				float t = Time.realtimeSinceStartup - _lastSavedTime;
				_lastSavedTime = Time.realtimeSinceStartup;
				var playedTime = System.TimeSpan.FromSeconds(t) + _openedMeta.TotalTimePlayed;
				var builder = new SavedGameMetadataUpdate.Builder();
				var update = builder.WithUpdatedPlayedTime(playedTime).Build();
				_client.CommitUpdate(_openedMeta, update, UserProgress.CurrentSaved.ToBytes(), OnSavedGameUpdated);
			
			}
		}
	
		private void OnSavedGameUpdated(SavedGameRequestStatus status, ISavedGameMetadata meta)
		{
			if (status == SavedGameRequestStatus.Success)
			{
				if (meta.IsOpen)
					_openedMeta = meta;
				else
					OpenSavedGame(true);
				if (OnWriteSavedGameCompleted != null)
					OnWriteSavedGameCompleted();
			}
			else
			{
				if (OnWriteSavedGameFailed != null)
					OnWriteSavedGameFailed();
			}
		}
	
		private void OnSavedGameRead(SavedGameRequestStatus status, byte[] gameData)
		{
			if (status == SavedGameRequestStatus.Success)
			{
				var u = new UserProgress();
				u.Init(gameData);
				UserProgress.CurrentSaved = u;
				OpenSavedGame(true);				
				if (OnReadSavedGameCompleted != null)
					OnReadSavedGameCompleted();
			}
			else
			{
				if (OnReadSavedGameFailed != null)
					OnReadSavedGameFailed();
			}
		}
	}
}
