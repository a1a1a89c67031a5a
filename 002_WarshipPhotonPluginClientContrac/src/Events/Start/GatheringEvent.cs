/*
 * Start-phase event tagged Gathering that adds an int LeftTime at key 3 after the base fields.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace Warship.PhotonPlugin.Client.Contracts.Events.Start
{
    [MessagePackObject]
    public class GatheringEvent:BattleEvent
    {
        [Key(3)]
        public int LeftTime { get; set; }
        
        public GatheringEvent() : base(GameplayEvent.Gathering) { }
    }
}
