/*
 * Takes a periodic reward. The server is asked with "take", and on success the reward data stored
 * under this node's own name is applied to the player.
 */
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Data.Awards;

namespace Warship.Models.Actions
{
    public class PeriodicActions : ActionNode
    {
        public void TakeReward(IPlayerData player, System.Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);

            RemoteCall("take", (ITransactionResult call) =>
            {
                result = call;

                if (result.Success)
                {
                    result = TakeRewardHandler(player);
                }

                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        ITransactionResult TakeRewardHandler(IPlayerData player)
        {
            // The key depends on the registered node name, for example "awards/corsair7" for the
            // Corsair7 node.
            var commercialReword = player.StaticData.Read<CommercialRewardData>("awards/" + Name);

            return commercialReword.Take(player);
        }
    }
}
