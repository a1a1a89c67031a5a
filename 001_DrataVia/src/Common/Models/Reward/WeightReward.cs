/*
 * Wraps another reward along with a Weight. It can be given only when the wrapped reward is set
 * and can itself be given, and awarding hands off to the wrapped reward without passing options.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Reward
{
    public class WeightReward: Reward
    {
        public int Weight { get; set; }

        public Reward Reward { get; set; }

        public override bool Can(IPlayerData player)
        {
            if (Reward == null)
            {
                return false;
            }

            return Reward.Can(player);
        }

        public override ITransactionResult Award(IPlayerData player, params object[] options)
        {
            return Reward.Award(player);
        }
    }
}
