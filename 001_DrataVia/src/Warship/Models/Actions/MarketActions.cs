/*
 * Handles shop purchases across four fixed stores. A purchase made for shards is applied locally
 * at once, and any other purchase goes through "buy_item" on the server first.
 */
using System.Linq;
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Data.Market;

namespace Warship.Models.Actions
{
    public class MarketActions: ActionNode
    {
        /// <summary>
        /// The only shopName values BuyItem accepts.
        /// </summary>
        readonly string[] AvailableStores = {
            "purchases",
            "shipyard",
            "shop",
            "orders"
        };

        public void BuyItem(IPlayerData player, string shopName, string itemName, System.Action<ITransactionResult> callback, bool forShards = false)
        {
            ITransactionResult result = new TransactionResult(false);

            // An unknown store fails immediately with a plain failed result, and no remote call is
            // made.
            if (!AvailableStores.Contains(shopName))
            {
                if (callback != null)
                {
                    callback(result);
                }

                return;
            }

            // Shard purchases skip the server entirely and return the local Buy result.
            if (forShards)
            {
                result = BuyShopItem(player, shopName, itemName, forShards);

                if (callback != null)
                {
                    callback(result);
                }

                return;
            }

            // Only shopName and itemName are sent, and forShards is always false on this path.
            RemoteCall("buy_item", (ITransactionResult call) =>
            {
                result = call;

                if (result.Success)
                {
                    result = BuyShopItem(player, shopName, itemName, forShards);
                }

                if (callback != null)
                {
                    callback(result);
                }
            }, shopName, itemName);
        }

        static ITransactionResult BuyShopItem(IPlayerData player, string shopName, string itemName, bool forShards = false)
        {
            // The item is read from static data at "shop/item", for example "shipyard/" plus the
            // item name. Buy is called on whatever Read returns.
            var shopItem = player.StaticData.Read<ShopItem>(shopName + "/" + itemName);

            return shopItem.Buy(player, forShards);
        }
    }
}
