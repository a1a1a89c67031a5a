/*
 * Main gun data: a Gunbattery value and two cannon configurations.
 */
namespace Warship.Models.Data.Ship
{
    public class MainData
    {
        public int Gunbattery { get; set; }
        public CannonData Ft42 { get; set; }
        public CannonData Ft36 { get; set; }
    }
}
