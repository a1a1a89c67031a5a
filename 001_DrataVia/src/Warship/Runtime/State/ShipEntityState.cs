/*
 * Integer state values for a ship's Main, Support, Handweel, Hull and Sail.
 */
namespace Warship.Runtime.State
{
    public class ShipEntityState
    {
        public int Main { get; set; }
        public int Support { get; set; }
        public int Handweel { get; set; }
        public int Hull { get; set; }
        public int Sail { get; set; }
    }
}
