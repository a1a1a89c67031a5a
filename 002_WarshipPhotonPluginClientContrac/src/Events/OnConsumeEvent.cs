/*
 * Event tagged OnConsumeEvent that adds an int StartTime at key 3.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    [MessagePackObject]
    public class OnConsumeEvent : BattleEvent
    {
        [Key(3)]
        public int StartTime { get; set; }

        /// <summary>
        /// This property hides the inherited ConsumeType at key 1, and code that holds the object
        /// as OnConsumeEvent sees this one.
        /// </summary>
        [Key(4)]
        public ConsumeType ConsumeType { get; set; }

        public OnConsumeEvent() : base(GameplayEvent.OnConsumeEvent) { }
    }
}
