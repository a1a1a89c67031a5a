/*
 * Consumable kinds, stored as a byte by BattleEvent and OnConsumeEvent.
 */
namespace Warship.PhotonPlugin.Client.Contracts.Enums
{
    public enum ConsumeType : byte
    {
        Plank,
        Sailcloth,
        SpeedBuff
    }
}
