/*
 * Applies stored battle results after the server accepts "apply_result". The stored list is read,
 * sorted, applied one by one, merged into one result and then cleared.
 */
using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Data.Awards;
using Warship.Runtime.IO;

namespace Warship.Models.Actions
{
    public class BattleActions : ActionNode
    {
        public void ApplyResult(IPlayerData player, bool commercialViewed, System.Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);

            // Sent without the wait screen. commercialViewed is both the remote argument and the
            // extra argument passed to each award.
            RemoteCall("apply_result", false, (ITransactionResult call) =>
            {
                result = call;

                if (call.Success)
                {
                    result = Apply(player, commercialViewed);
                }

                if (callback != null)
                {
                    callback(result);
                }
            }, commercialViewed);
        }

        /// <summary>
        /// Returns a failure "No results" on a null or empty list. Otherwise it sorts the list
        /// using BattleStoreResult's own ordering and sums each award's result into one
        /// TransactionResult.
        /// </summary>
        internal static ITransactionResult Apply(IPlayerData player, params object[] args)
        {
            var results = player.Read<List<BattleStoreResult>>("battleResults");

            if (results == null || results.Count == 0)
            {
                return new TransactionResult(false, "No results");
            }

            results.Sort();

            var result = new TransactionResult(true, "Apply result after battle");

            for (var i = 0; i < results.Count; i++)
            {
                var battleResult = results[i];
                // The cast requires BattleAwards.Apply to return a TransactionResult instance.
                result += (TransactionResult)BattleAwards.Apply(player, battleResult, args);
            }

            // Emptying the list means the same results are not applied again on a later call.
            player.Update("battleResults", new List<BattleStoreResult>());

            return result;
        }
    }
}
