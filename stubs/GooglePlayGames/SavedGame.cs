// Stand-in for Google Play Games' saved games (GooglePlayGames.BasicApi.SavedGame): one file per saved game and player in the data folder.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Here Success is 0 and the errors are 1 and 2, while Google Play Games numbers Success 1 and
    /// its errors below zero, and it also has timeout and internal errors that this stub never
    /// gives.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError,
        BadInputError
    }

    // One file per name never conflicts: the strategy is accepted and has nothing to choose between.
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public TimeSpan? UpdatedPlayedTime;

        public class Builder
        {
            private SavedGameMetadataUpdate _update;

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                _update.UpdatedPlayedTime = playedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return _update;
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata metadata);
    }

    internal class SavedGameMetadata : ISavedGameMetadata
    {
        public string Filename;
        public bool IsOpen { get; set; }
        public TimeSpan TotalTimePlayed { get; set; }
    }

    // A file holds the played time (8 bytes of ticks) and then the game's bytes; each player's files are in a folder of their own.
    internal class SavedGameClient : ISavedGameClient
    {
        private static string PathOf(string filename)
        {
            return Path.Combine(Application.persistentDataPath, "saves", PlayGamesHost.PlayerName, filename + ".sav");
        }

        private static byte[] Load(string filename, out TimeSpan played)
        {
            var path = PathOf(filename);
            played = TimeSpan.Zero;
            if (!File.Exists(path))
                return new byte[0];
            var all = File.ReadAllBytes(path);
            played = TimeSpan.FromTicks(BitConverter.ToInt64(all, 0));
            return all.AsSpan(8).ToArray();
        }

        // Signed out, or the metadata was closed by a commit: the request fails with that status.
        private static bool Refused(SavedGameMetadata meta, Action<SavedGameRequestStatus> fail)
        {
            if (PlayGamesHost.SignedIn && meta.IsOpen)
                return false;
            fail(PlayGamesHost.SignedIn ? SavedGameRequestStatus.BadInputError : SavedGameRequestStatus.AuthenticationError);
            return true;
        }

        /// <summary>
        /// Google Play Games answers later and reads or merges according to the given source and
        /// strategy; this stub ignores both arguments and runs the callback before returning, and
        /// ReadBinaryData and CommitUpdate call back just as immediately.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!PlayGamesHost.SignedIn)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            TimeSpan played;
            Load(filename, out played);
            callback(SavedGameRequestStatus.Success, new SavedGameMetadata { Filename = filename, IsOpen = true, TotalTimePlayed = played });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
        {
            var meta = (SavedGameMetadata)metadata;
            if (Refused(meta, status => callback(status, null)))
                return;
            callback(SavedGameRequestStatus.Success, Load(meta.Filename, out _));
        }

        // A committed metadata is closed: the game opens the file again for its next write.
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var meta = (SavedGameMetadata)metadata;
            if (Refused(meta, status => callback(status, null)))
                return;
            meta.TotalTimePlayed = update.UpdatedPlayedTime ?? meta.TotalTimePlayed;
            var all = new byte[8 + data.Length];
            BitConverter.TryWriteBytes(all, meta.TotalTimePlayed.Ticks);
            data.CopyTo(all, 8);
            var path = PathOf(meta.Filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, all);
            meta.IsOpen = false;
            Engine.Record("save " + meta.Filename + " " + data.Length + " bytes");
            callback(SavedGameRequestStatus.Success, meta);
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            var meta = (SavedGameMetadata)metadata;
            File.Delete(PathOf(meta.Filename));
            meta.IsOpen = false;
            Engine.Record("save " + meta.Filename + " deleted");
        }
    }
}
