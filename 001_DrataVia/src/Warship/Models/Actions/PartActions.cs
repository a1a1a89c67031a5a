/*
 * Ship part actions. Both methods send their arguments to the server first, and on success they
 * run the matching ShipPartHandlers method locally for the given ship.
 */
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Handlers;

namespace Warship.Models.Actions
{
    public class PartActions: ActionNode
    {
        /// <summary>
        /// After "install_part" succeeds, installs partName, with activatingPartName passed
        /// through, on ship shipId.
        /// </summary>
        public void InstallPart(IPlayerData player, int shipId, string partName, string activatingPartName, System.Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);

            RemoteCall("install_part", (ITransactionResult call) =>
            {
                result = call;

                if (result.Success)
                {
                    // On server failure, this step is skipped and the server's result is passed
                    // on.
                    result = ShipPartHandlers.InstallPart(player, shipId, partName, activatingPartName);
                }

                if (callback != null)
                {
                    callback(result);
                }
            }, shipId, partName, activatingPartName);
        }

        /// <summary>
        /// After "buy_premium" succeeds, buys premiumPartName for partName on ship shipId.
        /// </summary>
        public void BuyPremiumPart(IPlayerData player, int shipId, string partName, string premiumPartName, System.Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);

            RemoteCall("buy_premium", (ITransactionResult call) =>
            {
                result = call;

                if (result.Success)
                {
                    result = ShipPartHandlers.BuyPremiumPart(player, shipId, partName, premiumPartName);
                }

                if (callback != null)
                {
                    callback(result);
                }
            }, shipId, partName, premiumPartName);
        }
    }
}
