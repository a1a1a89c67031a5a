/*
 * Defines a daily gift built from a requirement counter, a day counter and rewards indexed by day.
 * Take spends one requirement, picks the reward for the current day, moves the day counter on and
 * can grant the reward twice.
 */
using System.Collections.Generic;
using Common.Models.Condition;
using Common.Models.Counter;
using Common.Models.Data;
using Common.Models.Price;
using Common.Models.Results;
using Common.Models.Reward;
using Warship.Models.Rewards;

namespace Warship.Models.Data.Awards
{
    public class DailyGiftData
    { 
        public MaxCounter DaysCounter;
        public ResetCounter RequirementCounter;
        public List<Reward> Rewards;

        /// <summary>
        /// Fails early, without touching the day counter, when the requirement counter cannot go
        /// down by one. The reward chosen is the highest non-null index not above the current day,
        /// with index 0 as the fallback. For example, with rewards [A, null, C, D], day 1 gives A,
        /// day 2 gives C and day 9 gives D. With the commercial flag, a non-ship reward is granted
        /// a second time.
        /// </summary>
        public ITransactionResult Take(IPlayerData player, bool commercial)
        {
            TransactionResult cost = (TransactionResult)(RequirementCounter.Change(player, -1));
            if (!cost.Success)
                return cost;
            var day = DaysCounter.GetValue(player);
            var dayIndex = 0;
            for (int i = 0; i < Rewards.Count; i++)
            {
                if (Rewards[i] != null && i <= day && i > dayIndex)
                    dayIndex = i;
            }

            DaysCounter.Change(player, 1);

            var reward = Rewards[dayIndex];
            TransactionResult result = cost | reward.Award(player);

            if (commercial && !(reward is ShipBuyReward))
                result |= reward.Award(player);

            return result;
        }
    }
}
