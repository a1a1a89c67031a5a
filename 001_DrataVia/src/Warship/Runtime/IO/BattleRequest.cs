/*
 * Request naming, by number, the ship to take into battle.
 */
namespace Warship.Runtime.IO
{
    public class BattleRequest
    {
        public int Ship { get; set; }
    }
}
