/*
 * Adds Value to the player's ammo count under the "ammo/{Kind}" path in one transaction; a null
 * count stays null under lifted int? arithmetic.
 */
using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;

namespace Warship.Models.Rewards
{
    public class AmmoReward : ResourceReward
    {
        public override ITransactionResult Award(IPlayerData player, params object[] options)
        {
            return player.Transaction<int?>(string.Format("ammo/{0}", Kind), (purse) => purse + Value);
        }
    }
}
