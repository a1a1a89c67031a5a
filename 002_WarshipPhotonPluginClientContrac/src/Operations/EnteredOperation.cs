/*
 * Client operation tagged EnteredEvent (4) that carries a string BattleToken at key 3 after the
 * base fields.
 */
using MessagePack;
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace Warship.PhotonPlugin.Client.Contracts.Operations
{
    [MessagePackObject]
    public class EnteredOperation : Operation
    {
        [Key(3)]
        public string BattleToken { get; set; }

        public EnteredOperation():base((byte)BattleOperations.EnteredEvent) { }

    }
}
