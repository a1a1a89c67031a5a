/*
 * Adds experience to a player and grants the reward of each level that the gain crosses. Award
 * reads the current experience and level, writes the new total, then awards each newly reached
 * level in ascending order and merges all results.
 */
using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;
using Warship.Models.Data.Levels;
using System.Collections.Generic;

namespace Warship.Models.Rewards
{
    public class ExperienceReward : Reward
    {
        public int Value { get; set; }

        public ExperienceReward() : base() { }
        public ExperienceReward(IDictionary<string, object> data) : base(data) {
            // The "value" entry must be a boxed int; unboxing any other type throws.
            Value = (int)data["value"];
        }

        public override ITransactionResult Award(IPlayerData player, params object[] options)
        {
            var data = DrataVia.App.Backend.Levels;
            var prevPlayerExp = player.Read<int>("experience");
            var prevPlayerLevel = LevelsData.GetLevel(prevPlayerExp, data);
            // At or above data.Max - 1 the player gains nothing and no experience is written.
            if(prevPlayerLevel >= data.Max - 1)
            {
                return new TransactionResult(false, "Starting level is higher or equal to Max levels");
            }
            var actualPlayerExp = prevPlayerExp + Value;

            TransactionResult total = (TransactionResult)player.Update("experience", actualPlayerExp);
            var nextActualPlayerLevel = LevelsData.GetLevel(actualPlayerExp, data);
            // Example: going from level 3 to level 5 awards the rewards of levels 4 and 5; the
            // experience is already updated, so those rewards see the new total.
            for (int i = prevPlayerLevel + 1; i <= nextActualPlayerLevel; i++)
            {
                total += (TransactionResult)data[i].Reward.Award(player);
            }
            return total;
        }
    }
}
