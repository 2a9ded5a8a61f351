/*
 * Tallies one map vote per participant. Vote stores the local player's choice and broadcasts it
 * reliably as a GameState carrying VoteStateId, and OnNewGamestateReceived stores such states from
 * others under the sender's id. Both then repaint the labels from CountVotes, which HighestVote
 * also reads. OnEnable has to run before Vote, as it fetches the RTMListener and subscribes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXTEVIO.Views
{
    // Each player votes a map; votes travel as GameStates of their own id, so every player tallies the same
    public class VoteMapPanel : MonoBehaviour
    {
        public const int VoteStateId = -3;
        const string MapKey = "m";

        // One label per map, showing its votes
        public UILabel[] VoteLabels;

        private RTMListener _rtm;
        /// <summary>
        /// Keyed by participant id, so a player's later vote replaces the earlier one; emptied on
        /// every enable.
        /// </summary>
        private Dictionary<string, int> _votes = new Dictionary<string, int>();

        // The most voted map, ties to the lowest index
        public int HighestVote
        {
            get
            {
                int[] counts = CountVotes();
                int best = 0;
                // Only a strictly larger count moves best, so counts {2, 2, 1} give 0, and with no
                // votes the answer is also 0.
                for (int i = 1; i < counts.Length; i++)
                {
                    if (counts[i] > counts[best])
                    {
                        best = i;
                    }
                }
                return best;
            }
        }

        void OnEnable()
        {
            _rtm = RTMListener.Instance;
            _votes.Clear();
            // Removing first keeps a single subscription when the panel is enabled again.
            _rtm.OnNewGamestateReceived -= OnNewGamestateReceived;
            _rtm.OnNewGamestateReceived += OnNewGamestateReceived;
            RefreshLabels();
        }

        void OnDestroy()
        {
            if (_rtm != null)
            {
                _rtm.OnNewGamestateReceived -= OnNewGamestateReceived;
            }
        }

        public void Vote(int mapIndex)
        {
            _votes[_rtm.Realtime.GetSelf().ParticipantId] = mapIndex;

            GameState state = new GameState();
            state.Id = VoteStateId;
            state[MapKey] = mapIndex;
            _rtm.Realtime.SendMessageToAll(true, state.ToBytes());

            RefreshLabels();
        }

        void OnNewGamestateReceived(bool reliable, string senderId, GameState state)
        {
            if (state.Id == VoteStateId)
            {
                _votes[senderId] = state.GetInt(MapKey, 0);
                RefreshLabels();
            }
        }

        int[] CountVotes()
        {
            int[] counts = new int[VoteLabels.Length];
            foreach (int map in _votes.Values)
            {
                // Votes outside the labels' range are left out of the tally.
                if (map >= 0 && map < counts.Length)
                {
                    counts[map]++;
                }
            }
            return counts;
        }

        void RefreshLabels()
        {
            int[] counts = CountVotes();
            for (int i = 0; i < VoteLabels.Length; i++)
            {
                VoteLabels[i].text = counts[i].ToString();
            }
        }
    }
}
