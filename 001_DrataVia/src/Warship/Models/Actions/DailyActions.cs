/*
 * Claims the daily gift. The server is asked first with the commercial flag, and only on success
 * does the backend's DailyGifts.Take apply it to the player.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Warship.Models.Actions
{
    public class DailyActions: ActionNode
    {
        public void TakeDailyReward(IPlayerData player, bool commercial, System.Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);

            RemoteCall("take", (ITransactionResult call) =>
            {
                result = call;

                if (call.Success)
                {
                    // The same commercial flag sent to the server also decides the local take.
                    result = Take(player, commercial);
                }

                if (callback != null)
                {
                    callback(result);
                }
            }, commercial);
        }

        ITransactionResult Take(IPlayerData player, bool commercial)
        {
            return DrataVia.App.Backend.DailyGifts.Take(player, commercial);
        }
    }
}
