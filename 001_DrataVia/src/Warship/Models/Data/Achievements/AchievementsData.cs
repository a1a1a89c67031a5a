/*
 * Holds achievement definitions keyed by string. Each achievement has an ordered list of levels,
 * each pairing a trigger with a reward. Check resumes from the level stored for the player at
 * Path, grants levels in order and writes the new level back to the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models.Results;
using Warship.Models.State.Achievements;
using Warship.Models.Rewards;
using Warship.Models.Data.Triggers;
using Common.Models.Reward;
using Common.Models.Data;

namespace Warship.Models.Data.Achievements
{
    public class AchievementsData : Dictionary<string, AchievementData>
    {
    }

    public class AchievementData
    {
        public List<AchievementDataLevel> Levels { get; set; }

        public string Path { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// A missing state starts at level 0. A player already at or past the last level gets a
        /// failure and nothing is written. Otherwise levels are granted until the first trigger
        /// that fails. For example, stored level 1 with three levels, where level 1's trigger
        /// passes and level 2's fails, grants one reward and stores 2. If no trigger passes, the
        /// state is still written and a failed result with an empty message is returned.
        /// </summary>
        public ITransactionResult Check(IPlayerData player)
        {
            var state = player.Read<AchievementState>(Path);
            if (state == null)
            {
                state = new AchievementState();
                state.Level = 0;
            }
            AchievementState lastState = state;

            if (lastState.Level >= Levels.Count)
                return new TransactionResult(false, "You reach hight level");
            
            TransactionResult transactionResult = null;
            while(lastState.Level < Levels.Count)
            {
                var currentLevel = Levels[lastState.Level];

                if (!currentLevel.Trigger.Check(player))
                    break;

                transactionResult += currentLevel.Reward.Award(player);

                lastState.Level++;
            }

            player.Update(Path, lastState);
            return transactionResult ?? new TransactionResult(false, "");
        }
    }

    public class AchievementDataLevel
    {
        public ReferenceTrigger Trigger { get; set; }
        public Reward Reward { get; set; }
    }
}
