/*
 * Holds a ship's front, back, left and right firing sectors. GetTotalCannons adds their
 * CannonCount values and needs all four set.
 */
namespace Warship.Runtime.Data.Ship
{
    /// <summary>
    /// Sectors in which the ship can shoot
    /// </summary>
    public class FiringSectors
    {
        public FiringSectors() { }

        public FiringSector Front { get; set; }
        public FiringSector Back { get; set; }
        public FiringSector Left { get; set; }
        public FiringSector Right { get; set; }

        public int GetTotalCannons()
        {
            return Front.CannonCount + Back.CannonCount + Left.CannonCount + Right.CannonCount;
        }
    }
}
