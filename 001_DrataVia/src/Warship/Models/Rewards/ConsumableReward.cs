/*
 * Adds Value to the consumable count under "consumables/{Kind}" in one transaction; under lifted
 * int? arithmetic a null count stays null.
 */
using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;

namespace Warship.Models.Rewards
{
    public class ConsumableReward : ResourceReward
    {
        public override ITransactionResult Award(IPlayerData player, params object[] options)
        {
            return player.Transaction($"consumables/{Kind}", (int? purse) => purse + Value);
        }
    }
}
