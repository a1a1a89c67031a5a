/*
 * Event tagged StatsEvent that carries int Damage and Kills, the same pair FinishEvent sends but
 * without the win flag.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class StatsEvent : BattleEvent
    {
        [Key(3)]
        public int Damage { get; set; }

        [Key(4)]
        public int Kills { get; set; }

        public StatsEvent() : base(GameplayEvent.StatsEvent)
        {
        }
    }
}
