/*
 * Weapon characteristic: chance, value and price.
 */
namespace Warship.Models.Data.Ship
{
    public class WeaponCharData
    {
        public double Chance { get; set; }
        public double Value { get; set; }
        public Common.Models.Price.Price Price { get; set; }
    }
}
