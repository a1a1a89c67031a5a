/*
 * Holds money amounts and a premium end time; premium is active only while EndTime is strictly
 * after the player's Now, so at exactly EndTime it has expired.
 */
using Common.Models.Data;

namespace Warship.Models.State.Resources
{
    public class Bonuses
    {
    }
    public class Money
    {
        public int Gold { get; set; }
        public int Silver { get; set; }
        public int Point { get; set; }
    }
    public class Premium
    {
        public System.DateTime EndTime { get; set; }

        public bool IsActive(IPlayerData player)
        {
            return EndTime > player.Now;
        }
    }
}
