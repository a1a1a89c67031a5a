/*
 * Client operation tagged PawnMovedEvent (2) that carries one Position at key 3; inside it, X and
 * Y are shorts at keys 0 and 1.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;
using MessagePack;

namespace Warship.PhotonPlugin.Client.Contracts.Operations
{
    [MessagePackObject]
    public class MoveOperation : Operation
    {
        [Key(3)]
        public Position Position { get; set; }

        public MoveOperation() : 
            base((byte)BattleOperations.PawnMovedEvent){}
    }
}
