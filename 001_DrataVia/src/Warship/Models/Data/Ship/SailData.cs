/*
 * Sail levels, each with speed, durability and upgrade data.
 */
namespace Warship.Models.Data.Ship
{
    public class SailData : LevelsData<SailLevelData>
    {
    }
}
