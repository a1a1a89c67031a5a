/*
 * Reports a finished battle: the ship and mode numbers with the player's statistics.
 */
namespace Warship.Runtime.IO
{
    public class BattleFinishRequest
    {
        public int Ship { get; set; }
        public int Mode { get; set; }
        public BattleStatistics Statistics { get; set; }
    }
}
