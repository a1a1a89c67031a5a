/*
 * Event tagged ShootEvent that records which Broadside and which CannonballType a shot used, each
 * in one byte.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class ShootEvent:BattleEvent
    {
        [Key(3)]
        public Broadside Broadside { get; set; }

        [Key(4)]
        public CannonballType AmmoType { get; set; }

        public ShootEvent():base(GameplayEvent.ShootEvent){  }
    }
}
