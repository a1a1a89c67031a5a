/*
 * Range characteristic: chance, price, and effective and maximum range values.
 */
namespace Warship.Models.Data.Ship
{
    public class RangeCharData
    {
        public double Chance { get; set; }
        public Common.Models.Price.Price Price { get; set; }
        public int Effective { get; set; }
        public int Maximum { get; set; }
    }
}
