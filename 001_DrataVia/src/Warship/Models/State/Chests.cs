/*
 * Holds the player's count of bronze, silver, gold and VIP chests.
 */
namespace Warship.Models.State
{
    public class Chests
    {
        public int Bronze { get; set; }
        public int Silver { get; set; }
        public int Gold { get; set; }
        public int Vip { get; set; }
    }
}
