/*
 * Pays silver and experience for damage dealt in a battle, scaling each per-damage rate by a
 * multiplier taken from the award data. Award unpacks the battle statistics and the multiplier
 * from its options, then grants silver and then experience through two helper rewards, merging
 * their transaction results with the + operator.
 */
using System;
using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;
using Warship.Models.Data.Ship;
using Warship.Runtime.IO;
using Warship.Models.Data.Awards;
using Warship.Models.Data.Levels;

namespace Warship.Models.Rewards
{/// <summary>
 /// Battle Damage Award for damage to ships
 /// </summary>
    public class BattleDamageReward : Reward
    {
        /// <summary>
        /// Experience on one Damage
        /// </summary>
        public double Experience { get; set; }
        /// <summary>
        /// Silver on one Damage
        /// </summary>
        public double Silver { get; set; }
        public override ITransactionResult Award(IPlayerData player, params object[] options)
        {
            TransactionResult result = null;
            // options must hold at least two entries, the battle statistics first and the
            // multiplier second; a wrong type at either place yields the "No data" failure.
            var battle = options[0] as BattleStatistics;
            var multiplier = options[1] as MultiplierAward;
            if (battle == null || multiplier == null)
            {
                return new TransactionResult(false, "No data");
            }
            result += ApplySilver(player, multiplier.Silver, battle.Damage);
            result += ApplyExperience(player, multiplier.Experience, battle.Damage);
            return result;
        }

        private TransactionResult ApplySilver(IPlayerData player, double baseMult, int damage)
        {
            var reward = new Common.Models.Reward.MoneyReward
            {
                Kind = "silver",
                Value = (int)Math.Ceiling(damage * Silver * baseMult)
            };
            return (reward.Award(player) as TransactionResult);
        }
        private TransactionResult ApplyExperience(IPlayerData player, double baseMult, int damage)
        {
            var reward = new ExperienceReward()
            {
                Value = (int)Math.Ceiling(damage * Experience * baseMult)
            };
            return (reward.Award(player) as TransactionResult);
        }
    }
}
