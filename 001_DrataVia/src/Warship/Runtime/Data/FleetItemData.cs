/*
 * One fleet entry: a ship with its category and an accuracy value.
 */
using Warship.PhotonPlugin.Common;

namespace Warship.Runtime.Data
{
    public class FleetItemData
    {
        public double Accuracy { get; set; }
        public ShipCategory Category { get; set; }
        public ShipEntity Ship { get; set; }
    }
}
