/*
 * Base of every client-to-server message. Each subclass passes a BattleOperations byte to the
 * protected constructor, which stores it at key 0, and PlayerId sits at key 1. Subclass fields
 * start at key 3. The static helpers serialize with the formatter for the given type parameter.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;

namespace Warship.PhotonPlugin.Client.Contracts.Operations
{
    /// <summary>
    /// Data read as Operation resolves to one of these four types by union key, and a new subclass
    /// needs a free key here.
    /// </summary>
    [Union(0,typeof(ChosenOperation))]
    [Union(1, typeof(EnteredOperation))]
    [Union(2, typeof(MoveOperation))]
    [Union(3,typeof(ReadyOperation))]
    [MessagePackObject]
    public abstract class Operation : IOperation
    {
        [Key(0)]
        public byte EventCodeByte { get; protected set; }

        [Key(1)]
        public byte PlayerId { get; set; }

        [Key(2)]
        public GameplayEvent EventCode { get; protected set; }

        protected Operation(byte evCode)
        {
            EventCodeByte = evCode;

            // EventCode holds the same number as EventCodeByte, reinterpreted as a GameplayEvent
            // value.
            EventCode = (GameplayEvent)evCode;
        }

        public static byte[] Serialize<TOperation>(TOperation op) where TOperation : IOperation
            => MessagePackSerializer.Serialize(op);

        public static TOperation Deserialize<TOperation>(byte[] data) where TOperation : IOperation
            => MessagePackSerializer.Deserialize<TOperation>(data);
    }
}
