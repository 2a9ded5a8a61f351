// Stand-in for Google Play Games for Unity (GooglePlayGames): sign-in, achievements and the host's side of the service.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;

        /// <summary>
        /// Setting this changes nothing in this stub, unlike the plugin, where it turns on debug
        /// logging.
        /// </summary>
        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        /// <summary>
        /// The configuration is ignored, so saved games are offered whether or not EnableSavedGames
        /// was called.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            _instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public IRealTimeMultiplayerClient RealTime
        {
            get { return PlayGamesHost.Room; }
        }

        public ISavedGameClient SavedGame
        {
            get { return PlayGamesHost.Saves; }
        }

        // Silent or not, the account the host has set signs in; there is no account picker.
        public void Authenticate(Action<bool> callback, bool silent = false)
        {
            PlayGamesHost.SignedIn = PlayGamesHost.PlayerName != null;
            callback(PlayGamesHost.SignedIn);
        }

        public void SignOut()
        {
            PlayGamesHost.SignedIn = false;
            PlayGamesHost.PlayerName = null;
        }

        public string GetUserDisplayName()
        {
            return PlayGamesHost.SignedIn ? PlayGamesHost.PlayerName : string.Empty;
        }

        public Achievement GetAchievement(string achievementId)
        {
            return new Achievement { Id = achievementId, IsUnlocked = PlayGamesHost.Unlocked.Contains(achievementId) };
        }

        // Every achievement of the game takes a single step: an increment unlocks it.
        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            if (PlayGamesHost.SignedIn)
            {
                Engine.Record("achievement " + achievementId + " +" + steps);
                if (PlayGamesHost.Unlocked.Add(achievementId))
                    Engine.Record("achievement " + achievementId + " unlocked");
            }
            if (callback != null)
                callback(PlayGamesHost.SignedIn);
        }

        /// <summary>
        /// No UI is shown; a signed-in call is only recorded.
        /// </summary>
        public void ShowAchievementsUI()
        {
            if (PlayGamesHost.SignedIn)
                Engine.Record("achievements shown");
        }
    }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    // The other side of Google Play: the account, the achievements and the room's remote players.
    public static class PlayGamesHost
    {
        public const string SelfId = "p0";
        public static string PlayerName;
        public static readonly List<byte[]> Outbox = new List<byte[]>();

        internal static bool SignedIn;
        internal static readonly HashSet<string> Unlocked = new HashSet<string>();
        internal static readonly RealTimeClient Room = new RealTimeClient();
        internal static readonly SavedGameClient Saves = new SavedGameClient();

        public static void Reset()
        {
            PlayerName = null;
            SignedIn = false;
            Unlocked.Clear();
            Outbox.Clear();
            Room.Close();
        }

        public static void AddPeer(string id, string name)
        {
            Room.Peers[id] = new Participant(id, name);
        }

        public static void ConnectRoom()
        {
            Room.Connect();
        }

        public static void Deliver(string fromId, byte[] data)
        {
            Room.Receive(fromId, data);
        }

        public static void RemovePeer(string id)
        {
            Room.Drop(id);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public class Achievement
    {
        public string Id;
        public bool IsUnlocked;
    }
}
