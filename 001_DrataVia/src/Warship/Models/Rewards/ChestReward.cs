/*
 * Adds Value to the player's chest count under "chests/{Kind}"; unlike the other resource rewards,
 * the transaction here is typed int rather than int?.
 */
using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;

namespace Warship.Models.Rewards
{
    public class ChestReward : ResourceReward
    {
        public override ITransactionResult Award(IPlayerData player, params object[] options)
        {
            return player.Transaction(string.Format("chests/{0}", Kind), (int chest) => {
                chest += Value;
                return chest;
            });
        }
    }
}
