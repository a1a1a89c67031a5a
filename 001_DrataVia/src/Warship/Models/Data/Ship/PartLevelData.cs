/*
 * Shared per-level part data: upgrade time and two prices, Price and Instant.
 */
namespace Warship.Models.Data.Ship
{
    public class PartLevelData
    {
        public int Upgradetime
        {
            get; set;
        }
        public Common.Models.Price.Price Price { get; set; }
        public Common.Models.Price.Price Instant { get; set; }
    }
}
