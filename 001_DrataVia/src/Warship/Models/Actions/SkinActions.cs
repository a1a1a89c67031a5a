/*
 * Buys and installs ship skins or flags for a player. Each public method first sends a remote call
 * with its own arguments. Only if the server's result reports success is the matching static step
 * applied to the player's data. The callback, if given, then receives either the server's failed
 * result or the local one. The kind string chooses between the skin and the flag lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models.Results;
using Common.Models.Data;
using DrataVia;
using Warship.Models.Data.Skins;

namespace Warship.Models.Actions
{
    public class SkinActions : ActionNode
    {
        public void InstallSkin(IPlayerData player, int shipId, string kind, int skinIdx, Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false);
            RemoteCall("install_skin", call =>
            {
                result = (ITransactionResult)call;
                if (result.Success)
                    result = InstallSkinItem(player, shipId, kind, skinIdx);
                callback?.Invoke(result);
            }, shipId, kind, skinIdx);
        }

        static ITransactionResult InstallSkinItem(IPlayerData player, int shipId, string kind, int skinIdx)
        {
            // Reads the owned indices at a path such as ships/3/skins. A missing list is reported
            // as an unknown ship.
            List<int> skins = player.Read<List<int>>("ships/" + shipId + "/" + kind);

            if (skins == null)
                return new TransactionResult(false, "Not found ship");

            if (!skins.Contains(skinIdx))
                return new TransactionResult(false, "Skin not bought");

            // Any kind other than "skins" writes the flag slot, so kind "flags" for ship 3 writes
            // ships/3/flag.
            string kindName = (kind == "skins") ? "skin" : "flag";

            // The transaction ignores the old value and stores skinIdx.
            return player.Transaction("ships/" + shipId + "/" + kindName, (int? oldSkin) => { return skinIdx; });
        }

        public void BuySkin(IPlayerData player, int shipId, string kindName, int skinIdx, Action<ITransactionResult> callback)
        {
            ITransactionResult result = new TransactionResult(false, "");
            RemoteCall("buy_skin", call =>
            {
                result = (ITransactionResult)call;
                if (result.Success)
                    result = BuySkinItem(player, shipId, kindName, skinIdx);
                callback?.Invoke(result);
            }, shipId, kindName, skinIdx);
        }

        static ITransactionResult BuySkinItem(IPlayerData player, int shipId, string kindName, int skinIdx)
        {
            SkinItemData skinBuy;
            // Only the exact string "skins" picks the skin catalogue; any other kindName indexes
            // the flag list of that ship's entry.
            if (kindName.Equals("skins"))
            {
                skinBuy = DrataVia.App.Backend.SkinsData[shipId].Skins[skinIdx];
            }
            else
            {
                skinBuy = DrataVia.App.Backend.SkinsData[shipId].Flags[skinIdx];
            }

            // The purchase itself is done by the catalogue item against the player.
            return skinBuy.Buy(player);
        }
    }
}
