/*
 * Client operation tagged ReadyEvent (3) that has no fields beyond PlayerId and the two code keys.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Operations
{
    [MessagePackObject]
    public class ReadyOperation : Operation
    {
        public ReadyOperation():base((byte)BattleOperations.ReadyEvent) {}
    }
}
