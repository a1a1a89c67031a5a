/*
 * Carries only the base fields, tagged ConsumeEvent, with ConsumeType and PlayerId filled in.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class ConsumeEvent : BattleEvent
    {
        public ConsumeEvent() : base(GameplayEvent.ConsumeEvent) { }
    }
}
