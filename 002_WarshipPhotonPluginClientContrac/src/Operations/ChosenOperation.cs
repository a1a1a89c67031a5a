/*
 * Client operation tagged ChoosedEvent (6) that sends the selected ship id as one byte at key 3.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Operations
{
    [MessagePackObject]
    public class ChosenOperation : Operation
    {
        public ChosenOperation():base((byte)BattleOperations.ChoosedEvent) {}

        [Key(3)]
        public byte ChosenShipId { get; set; }
    }
}
