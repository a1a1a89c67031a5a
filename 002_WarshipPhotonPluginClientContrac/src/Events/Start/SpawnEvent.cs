/*
 * Start-phase event tagged Spawn that describes one placement: an int Index, a Position of two
 * shorts, a ShipEntity payload and the Team, at keys 3 to 6.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace Warship.PhotonPlugin.Client.Contracts.Events.Start
{
    [MessagePackObject]
    public class SpawnEvent: BattleEvent
    {
        [Key(3)]
        public int Index { get; set; }

        [Key(4)]
        public Position Position { get; set; }

        [Key(5)]
        public ShipEntity Data { get; set; }

        [Key(6)]
        public Team Team { get; set; }

        public SpawnEvent() : base(GameplayEvent.Spawn) { }
    }
}
