// Stand-in for Google Play Games' real-time multiplayer (GooglePlayGames.BasicApi.Multiplayer): one room, its remote players played by the host.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Participant
    {
        public string ParticipantId { get; private set; }
        public string DisplayName { get; private set; }

        public Participant(string participantId, string displayName)
        {
            ParticipantId = participantId;
            DisplayName = displayName;
        }
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void SendMessageToAll(bool reliable, byte[] data);
        void LeaveRoom();
        bool IsRoomConnected();
        List<Participant> GetConnectedParticipants();
        Participant GetSelf();
    }

    internal class RealTimeClient : IRealTimeMultiplayerClient
    {
        internal readonly Dictionary<string, Participant> Peers = new Dictionary<string, Participant>();
        private RealTimeMultiplayerListener _listener;
        private bool _connected;

        // The room fills when the host connects it, with whoever it has added.
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            if (!PlayGamesHost.SignedIn)
            {
                listener.OnRoomConnected(false);
                return;
            }
            _listener = listener;
            _connected = false;
            UnityEngine.Engine.Record("quick game " + minOpponents + "-" + maxOpponents + " opponents, variant " + variant);
        }

        public void SendMessageToAll(bool reliable, byte[] data)
        {
            // The reliable flag is ignored and nothing reaches other players: the bytes are only
            // added to PlayGamesHost.Outbox.
            if (_connected)
                PlayGamesHost.Outbox.Add(data);
        }

        public void LeaveRoom()
        {
            var listener = _listener;
            Close();
            if (listener != null)
                listener.OnLeftRoom();
        }

        public bool IsRoomConnected()
        {
            return _connected;
        }

        public List<Participant> GetConnectedParticipants()
        {
            var list = new List<Participant>();
            if (_connected)
            {
                list.Add(GetSelf());
                list.AddRange(Peers.Values);
                list.Sort((a, b) => string.CompareOrdinal(a.ParticipantId, b.ParticipantId));
            }
            return list;
        }

        public Participant GetSelf()
        {
            return new Participant(PlayGamesHost.SelfId, PlayGamesHost.PlayerName);
        }

        internal void Connect()
        {
            if (_listener == null)
                return;
            _connected = true;
            _listener.OnRoomConnected(true);
        }

        internal void Receive(string fromId, byte[] data)
        {
            // Every delivered message is reported as reliable here, however it was sent.
            if (_connected && Peers.ContainsKey(fromId))
                _listener.OnRealTimeMessageReceived(true, fromId, data);
        }

        internal void Drop(string id)
        {
            if (Peers.Remove(id) && _connected)
                _listener.OnPeersDisconnected(new[] { id });
        }

        internal void Close()
        {
            _listener = null;
            _connected = false;
            Peers.Clear();
        }
    }
}
