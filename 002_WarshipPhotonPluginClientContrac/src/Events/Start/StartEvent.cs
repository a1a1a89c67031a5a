/*
 * Start-phase event tagged Start that carries an int LeftTime and a byte array Bots, so each entry
 * in Bots falls between 0 and 255.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace Warship.PhotonPlugin.Client.Contracts.Events.Start
{
    [MessagePackObject]
    public class StartEvent : BattleEvent
    {
        [Key(3)]
        public int LeftTime { get; set; }
        
        [Key(4)]
        public byte[] Bots { get; set; }

        public StartEvent() : base(GameplayEvent.Start) { }
    }
}
