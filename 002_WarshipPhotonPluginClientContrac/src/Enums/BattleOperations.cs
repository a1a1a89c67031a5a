/*
 * Byte codes for client-to-server operations; each Operation subclass passes one to its base
 * constructor, which stores it.
 */
namespace Warship.PhotonPlugin.Client.Contracts.Enums
{
    public static class BattleOperations
    {
        public const byte PawnMovedEvent = 0b0010;
        public const byte ReadyEvent = 0b0011;
        public const byte EnteredEvent = 0b100;
        public const byte GameplayEvent = 0b101;
        public const byte ChoosedEvent = 0b110;
    }
}
