/*
 * Left-broadside damage is main-gun damage multiplied by the number of cannons in the left firing
 * sector.
 */
using Warship.PhotonPlugin.Common;

namespace DrataVia
{
    public static class ShipEntityExtension
    {
        public static double GetLeftBroadDamage(this ShipEntity shipEntity)
        {
            return shipEntity.Main.Damage * shipEntity.FiringSectors.Left.CannonCount;
        }
    }
}
