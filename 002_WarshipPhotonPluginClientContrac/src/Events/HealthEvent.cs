/*
 * Event tagged HealthEvent that reports an int Health for one PartType of the player named by
 * TargetPlayerId, at keys 3 to 5.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class HealthEvent : BattleEvent
    {
        [Key(3)]
        public byte TargetPlayerId { get; set; }

        [Key(4)]
        public int Health { get; set; }

        [Key(5)]
        public PartType Part { get; set; }

        public HealthEvent() : base(GameplayEvent.HealthEvent) { }
    }
}
