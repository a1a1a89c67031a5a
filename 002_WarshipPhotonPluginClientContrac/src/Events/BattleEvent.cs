/*
 * Base of every server-to-client battle message. Keys 0 to 2 hold the event code, consume type and
 * player id, and each subclass passes its own code to the protected constructor and adds fields
 * from key 3 up. The static helpers call MessagePackSerializer with the given type parameter, so
 * bytes written as one type must be read back as that same type.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace Warship.PhotonPlugin.Client.Contracts.Events
{
    /// <summary>
    /// The union keys let data read as BattleEvent come back as its concrete subclass; a subclass
    /// needs an unused key here before it can be read that way.
    /// </summary>
    [Union(0, typeof(ChosenEvent))]
    [Union(1, typeof(ConsumeEvent))]
    [Union(2, typeof(DestroyEvent))]
    [Union(3, typeof(FinishEvent))]
    [Union(4, typeof(HealthEvent))]
    [Union(5, typeof(HitEvent))]
    [Union(6, typeof(LeaveEvent))]
    [Union(7, typeof(OnConsumeEvent))]
    [Union(8, typeof(ShootEvent))]
    [Union(9, typeof(StatsEvent))]
    [MessagePackObject]
    public abstract class BattleEvent : IEvent
    {
        [Key(0)]
        public GameplayEvent EventCode { get; protected set; }

        [Key(1)]
        public ConsumeType ConsumeType { get; set; }

        [Key(2)]
        public byte PlayerId { get; set; }

        protected BattleEvent(GameplayEvent eventCode)
        {
            EventCode = eventCode;
        }

        public static byte[] Serialize<TEvent>(TEvent evnt) where TEvent : IEvent
            => MessagePackSerializer.Serialize(evnt);

        public static TEvent Deserialize<TEvent>(byte[] data) where TEvent : IEvent
            => MessagePackSerializer.Deserialize<TEvent>(data);
    }
}
