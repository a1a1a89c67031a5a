/*
 * One sail level: max speed, durability and inherited upgrade fields.
 */
namespace Warship.Models.Data.Ship
{
    public class SailLevelData : PartLevelData
    {
        public double MaxSpeed { get; set; }
        public int Durability { get; set; }
    }
}
