/*
 * Result event tagged FinishEvent: a win flag, then Damage and Kills as ints, placed at keys 3 to
 * 5.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class FinishEvent : BattleEvent
    {
        [Key(3)]
        public bool Win { get; set; }

        [Key(4)]
        public int Damage { get; set; }

        [Key(5)]
        public int Kills { get; set; }

        public FinishEvent() : base(GameplayEvent.FinishEvent)
        {
        }
    }
}
