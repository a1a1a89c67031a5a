/*
 * Bot definition: a name, power, ship category, accuracy, and a ship with per-part ranges.
 */
namespace Warship.Models.Data.Bot
{
    public class BotData
    {
        public string Name { get; set; }
        public int Power { get; set; }
        public PhotonPlugin.Common.ShipCategory Category { get; set; }
        public double Accuracy { get; set; }
        public BotShipData Ship { get; set; }
    }
}
