/*
 * One hull level: health, plus the upgrade fields from PartLevelData.
 */
namespace Warship.Models.Data.Ship
{
    public class HullLevelData : PartLevelData 
    {
        public int Health { get; set; }
    }
}
