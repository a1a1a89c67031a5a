/*
 * Opens chests. The server answers "open" with a "range" value, and the local chest data then
 * opens the chest for the player with that value.
 */
using System;
using Common.Models.Data;
using Common.Models.Results;

namespace Warship.Models.Actions
{
    /// <summary>
    /// Chest name constants, usable as chestName in OpenChest.
    /// </summary>
    public class ChestsKinds
    {
        public const string Vip = "vip";
        public const string Gold = "gold";
        public const string Silver = "silver";
        public const string Bronze = "bronze";
    }

    public class ChestsActions : ActionNode
    {
        public void OpenChest(IPlayerData player, string chestName, bool force, System.Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);

            RemoteCall("open", (ITransactionResult call) =>
            {
                // Runs only if the server succeeded and returned "range". Otherwise callback gets
                // the initial failed result, not the server's reply.
                if (call.Success && call.Info.ContainsKey("range"))
                {
                    result = call;
                    // Convert.ChangeType turns, for example, a long 3 or the string "3" into int
                    // 3. It throws if the value cannot be converted.
                    var rangeResult = (int) Convert.ChangeType(result.Info["range"], typeof(int));

                    result = OpenChestImpl(player, chestName, rangeResult, force);
                }

                if (callback != null)
                {
                    callback(result);
                }
            }, chestName, force);
        }

        /// <summary>
        /// Fails with a message when the backend has no chest under chestName. Otherwise it
        /// delegates to the chest's Open with force and the server's range.
        /// </summary>
        static ITransactionResult OpenChestImpl(IPlayerData player, string chestName, int rangeResult, bool force = false)
        {

            var chestData = DrataVia.App.Backend.Chests[chestName];

            if (chestData == null)
            {
                return new TransactionResult(false, "Not available such chest " + chestName);
            }

            return chestData.Open(player, force, rangeResult);
        }
    }
}
