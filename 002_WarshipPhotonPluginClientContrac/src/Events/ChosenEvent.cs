/*
 * Ship-selection event tagged ChooseShip, carrying the offered ships, an estimated count and the
 * time left; each value is one byte, so 0 to 255.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class ChosenEvent:BattleEvent
    {
        [Key(3)]
        public byte[] AvailableShips { get; set; }

        [Key(4)]
        public byte EstimatedShipCount { get; set; }

        [Key(5)]
        public byte LeftTime { get; set; }

        public ChosenEvent() : base(GameplayEvent.ChooseShip) { }
    }
}
