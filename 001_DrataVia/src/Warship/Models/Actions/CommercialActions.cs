/*
 * Extends PeriodicActions with a "view" action. After server success, it records one commercial
 * view for the player.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Warship.Models.Actions
{
    public class CommercialActions : PeriodicActions
    {
        public void ViewCommercial(IPlayerData player, System.Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);

            RemoteCall("view", (ITransactionResult call) =>
            {  
                // On failure, the server's own result reaches the callback.
                result = call;

                if (call.Success)
                {
                    result = ViewCommercialHandler(player);
                }

                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        ITransactionResult ViewCommercialHandler(IPlayerData player)
        {
            // Always changes the counter under Backend.Awards.FreeGold by 1, whichever node this
            // instance is registered as.
            return DrataVia.App.Backend.Awards.FreeGold.Counters.UserViews.Change(player, 1);
        }
    }
}
