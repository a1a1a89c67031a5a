/*
 * Battle setup data carried by BattleDataResponse and BattleInput: the mode rules, and a map whose
 * spawn points each give a team, a position and a rotation.
 */
using System.Collections.Generic;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.Runtime.Data.Map
{
    public class BattleModeData
    {
        public bool Bots { get; set; }
        public bool FriendlyFire { get; set; }
        public int MatchTime { get; set; }
        public int MaxPlayers { get; set; }
        public int MinPlayers { get; set; }
        public int MoraleDec { get; set; }
        public int GatheringTime { get; set; }
        public int LoadingTime { get; set; }
        public int StartTime { get; set; }
        public List<int> Fleet { get; set; }
    }

    public class MapData
    {
        public string Name { get; set; }
        public string Info { get; set; }
        public string Template { get; set; }
        public List<SpawnPoint> SpawnPoints { get; set; }
    }

    public class SpawnPoint
    {
        public Team Team { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }
    }
}
