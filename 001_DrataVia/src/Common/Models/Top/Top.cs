/*
 * Plain data for a leaderboard: TopState names a board and holds its player entries keyed by
 * string, an end time and a minimum score. The constructor starts Players as an empty dictionary.
 */
using System;
using System.Collections.Generic;

namespace Common.Models.Top {
    public class PlayerTopState {
        public string ProfileToken { get; set; }
        public string PlayerId { get; set; }
        public string Name { get; set; }
        public int Score { get; set; }
    }

    public class TopState {
        public string Name { get; set; }
        public Dictionary<string, PlayerTopState> Players { get; set; }
        public DateTime EndTime { get; set; }
        public int MinScore { get; set; }

        public TopState() {
            Players = new Dictionary<string, PlayerTopState>();
        }
    }
}
