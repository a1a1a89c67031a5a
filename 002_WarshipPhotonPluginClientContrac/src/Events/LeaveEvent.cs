/*
 * Carries only the base fields, tagged LeaveEvent, so PlayerId is the only player data it holds.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class LeaveEvent: BattleEvent
    {
        public LeaveEvent() : base(GameplayEvent.LeaveEvent) { }
    }
}
