/*
 * Hull levels, each with health, upgrade time and prices.
 */
namespace Warship.Models.Data.Ship
{
    public class HullData : LevelsData<HullLevelData>
    {
    }
}
