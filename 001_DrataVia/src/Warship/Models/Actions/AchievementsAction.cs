/*
 * Achievements branch of the action tree. Check takes a player, an achievement name and a
 * callback, and CheckImpl returns a failed TransactionResult.
 */
using Common.Models.Results;
using Common.Models.Data;

namespace Warship.Models.Actions
{
    public class AchievementsAction: ActionNode
    {
        public void Check(IPlayerData player, string achievementName, System.Action<ITransactionResult> callback)
        {
        }

        ITransactionResult CheckImpl(IPlayerData player, string achievementName)
        {
            return new TransactionResult(false);
        }
    }
}
