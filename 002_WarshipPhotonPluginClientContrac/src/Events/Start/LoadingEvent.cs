/*
 * Start-phase event tagged Loading that carries an int array Ships and an int LeftTime; a null
 * Ships array is serialized as nil.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace Warship.PhotonPlugin.Client.Contracts.Events.Start
{
    [MessagePackObject]
    public class LoadingEvent:BattleEvent
    {
        [Key(3)]
        public int[] Ships { get; set; }

        [Key(4)]
        public int LeftTime { get; set; }
        
        public LoadingEvent() : base(GameplayEvent.Loading) { }
    }
}
