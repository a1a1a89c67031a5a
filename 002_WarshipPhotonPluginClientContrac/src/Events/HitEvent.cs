/*
 * Event tagged HitEvent that names the target player, the part and the ammo type; ShotDistance is
 * a short, so it ranges from -32768 to 32767.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class HitEvent : BattleEvent
    {
        [Key(3)]
        public byte TargetPlayerId { get; set; }

        [Key(4)]
        public short ShotDistance { get; set; }

        [Key(5)]
        public PartType Part { get; set; }

        [Key(6)]
        public CannonballType AmmoType { get; set; }

        public HitEvent() : base(GameplayEvent.HitEvent)
        {
        }
    }
}
