/*
 * Grants the nested Reward once for each kill recorded in the battle statistics passed as the
 * first option, and merges the results.
 */
using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;
using Warship.Runtime.IO;

namespace Warship.Models.Rewards
{
    public class BattleKillsReward : Reward
    {
        public Reward Reward { get; set; }
        public override ITransactionResult Award(IPlayerData player, params object[] options)
        {
            var battle = options[0] as BattleStatistics;
            if (battle == null) { return new TransactionResult(false, "No data"); }
            TransactionResult result = null;
            // With zero kills the loop never runs, result stays null, and the "No awards!" failure
            // below is returned.
            for (int i = 0; i < battle.Kills; i++)
            {
                result += Reward.Award(player, options);
            }
			if (result == null) {
				return new TransactionResult (false, "No awards!");
			}
            result.Message = "Award completed";
            return result;
        }
    }
}
