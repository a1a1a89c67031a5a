/*
 * Event tagged DestroyEvent that adds one byte, TargetPlayerId, at key 3 after the base fields.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class DestroyEvent : BattleEvent
    {
        [Key(3)]
        public byte TargetPlayerId { get; set; }

        public DestroyEvent() : base(GameplayEvent.DestroyEvent)
        {
        }
    }
}
