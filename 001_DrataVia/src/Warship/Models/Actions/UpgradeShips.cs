/*
 * Upgrades ship parts and weapons. Each method sends a remote call, then applies the change to the
 * player's data through a ShipsHandlers instance that belongs to this object. The callback, if
 * given, receives the resulting transaction.
 */
using System;
using Common.Models.Results;
using Common.Models.Data;
using Warship.Models.Handlers;
using DrataVia;

namespace Warship.Models.Actions
{
    public class UpgradeShips : ActionNode
    {
        private readonly ShipsHandlers _shipsHandlers = new ShipsHandlers();
        public void UpgradePart(IPlayerData player, int shipId, string partName, Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false, "");
            RemoteCall("upgrade_part", call =>
            {
                result = (ITransactionResult)call;
                // A part is upgraded locally only after the server reports success; otherwise the
                // server's reply is passed on as it is.
                if (result.Success)
                    result = _shipsHandlers.UpgradePart(player, shipId, partName);
                callback?.Invoke(result);
            }, shipId, partName);
        }

        public void UpgradeWeapon(IPlayerData player, int shipId, string weaponType, string weaponKalibr, string weaponChar, Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false, "");
            RemoteCall("upgrade_weapon", call =>
            {
                result = (ITransactionResult)call;
                // Success is not checked here. The weapon upgrade runs whenever the reply carries
                // chance_result, and that value decides the outcome locally.
                if (result.Result.ContainsKey("chance_result"))
                {
                    // Convert.ChangeType accepts a boxed bool or a convertible value such as the
                    // string "true" or the number 1; other values throw.
                    var chanceResult = (bool)Convert.ChangeType(result.Result["chance_result"], typeof(bool));
                    result = _shipsHandlers.UpgradeWeapon(player, shipId, weaponType, weaponKalibr, weaponChar, chanceResult);
                }
                else
                {
                    // Without chance_result, an error is logged and the server's reply reaches the
                    // callback unchanged.
                    UnityEngine.Debug.LogError("No chance_result in Result dictionary of server response!");
                }

                callback?.Invoke(result);
            }, shipId, weaponType, weaponKalibr, weaponChar);
        }
    }
}
