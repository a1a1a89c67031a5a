// Stands in for the game's REST server: the actions of the game's RootActions tree, each run on the server's copy
// of the player with the rule the client's node runs once the server says yes; what is drawn by chance (a
// chest's roll, an upgrade's luck) is drawn here and sent back.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Client.Data;
using Common.Models.Data;
using Common.Models.Results;
using Common.Models.Reward;
using Warship.Models.Data.Awards;
using Warship.Models.Data.Chest;
using Warship.Models.Actions;
using Warship.Models.Data.Market;
using Warship.Models.Data.Ship;
using Warship.Models.Data.Skins;
using Warship.Models.Handlers;
using Warship.Models.IO;
using Warship.Models.State.ShipState;

namespace GameServer
{
    /// <summary>
    /// The actions by their path ("ships/upgrade") and event ("upgrade_part").
    /// </summary>
    public static partial class ActionHandlers
    {
        /// <summary>The game's own action tree, whose rules the server runs where they need nothing of App.</summary>
        private static readonly RootActions Root = new RootActions();

        private static readonly Dictionary<string, Func<PlayerData, List<object>, ITransactionResult>> Handlers =
            new Dictionary<string, Func<PlayerData, List<object>, ITransactionResult>>();

        static ActionHandlers()
        {
            Handlers["change_name"] = (player, args) => Root.ChangeNameImpl(player, (string)args[0]);
            Handlers["apply_messages"] = (player, args) => Root.ApplyMessagesImpl(player);
            Handlers["ships/upgrade/upgrade_part"] = (player, args) => new ShipsHandlers().UpgradePart(player, Int(args[0]), (string)args[1]);
            Handlers["ships/upgrade/upgrade_weapon"] = UpgradeWeapon;
            Handlers["ships/part/install_part"] = (player, args) => ShipPartHandlers.InstallPart(player, Int(args[0]), (string)args[1], (string)args[2]);
            Handlers["ships/part/buy_premium"] = (player, args) => ShipPartHandlers.BuyPremiumPart(player, Int(args[0]), (string)args[1], (string)args[2]);
            Handlers["market/buy_item"] = BuyItem;
            Handlers["chests/open"] = OpenChest;
            foreach (var award in new[] { "commercial", "freeGold", "corsair7", "corsair21" })
            {
                Handlers[$"awards/{award}/take"] = (player, args) => player.StaticData.Read<CommercialRewardData>("awards/" + award).Take(player);
            }

            Handlers["awards/freeGold/view"] = (player, args) => player.StaticData.Read<FreeGoldRewardData>("awards/freeGold").Counters.UserViews.Change(player, 1);
            Handlers["skins/install_skin"] = InstallSkin;
            Handlers["skins/buy_skin"] = (player, args) => Skin(player, args).Buy(player);
            Handlers["tops/init"] = (player, args) => TopsAction.InitImpl(player, (string)args[0]);
            Handlers["tops/enter"] = (player, args) => new TransactionResult(player.Tops.Enter(player, (string)args[0]));
            AddAwards();
        }

        static partial void AddAwards();

        public static ITransactionResult Run(PlayerData player, ActionRequest request)
        {
            var action = string.IsNullOrEmpty(request.path) ? request.event_name : request.path + "/" + request.event_name;
            return Handlers.TryGetValue(action, out var handler)
                ? handler(player, request.parameters)
                : new TransactionResult(false, "No such action: " + action);
        }

        private static int Int(object value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Real-money items are bought through the store's receipt, never here.
        /// </summary>
        private static ITransactionResult BuyItem(PlayerData player, List<object> args)
        {
            var item = (string)args[0] == "purchases" ? null : player.StaticData.Read<ShopItem>(args[0] + "/" + args[1]);
            return item == null ? new TransactionResult(false, "No such item " + args[1]) : item.Buy(player);
        }

        /// <summary>
        /// Rolls the chest's roulette over its weights and opens it with that roll, sent back as "range".
        /// </summary>
        private static ITransactionResult OpenChest(PlayerData player, List<object> args)
        {
            var chest = player.StaticData.Read<ChestData>("chests/" + args[0]);
            if (chest == null)
            {
                return new TransactionResult(false, "Not available such chest " + args[0]);
            }

            var weights = (chest.Reward as RouletteReward)?.GetVariants(player).Sum(variant => variant.Weight) ?? 0;
            var range = weights > 0 ? player.Random.Range(player, 1, weights + 1, "chest") : 0;
            var result = (TransactionResult)chest.Open(player, Convert.ToBoolean(args[1]), range);
            result.Info = new Dictionary<string, object>(result.Info ?? new Dictionary<string, object>()) { ["range"] = range };
            return result;
        }

        /// <summary>
        /// Draws the upgrade's luck with its chance (in percent) and sends it back as "chance_result".
        /// </summary>
        private static ITransactionResult UpgradeWeapon(PlayerData player, List<object> args)
        {
            var path = $"ships/{args[0]}/{args[1]}/{args[2]}/{args[3]}";
            var state = player.Read<LevelState>(path);
            var upgrade = state == null ? null : player.StaticData.Read<WeaponCharData>($"{path}/{state.Level + 1}");
            var chance = upgrade != null && player.Random.Chance(player, (int)upgrade.Chance);
            var result = (TransactionResult)new ShipsHandlers().UpgradeWeapon(player, Int(args[0]), (string)args[1], (string)args[2], (string)args[3], chance);
            result.Result = new Dictionary<string, object>(result.Result ?? new Dictionary<string, object>()) { ["chance_result"] = chance };
            return result;
        }

        private static ITransactionResult InstallSkin(PlayerData player, List<object> args)
        {
            var kind = (string)args[1];
            var index = Int(args[2]);
            var owned = player.Read<List<int>>($"ships/{args[0]}/{kind}");
            if (owned == null || !owned.Contains(index))
            {
                return new TransactionResult(false, "Skin not bought");
            }

            return player.Update($"ships/{args[0]}/{(kind == "skins" ? "skin" : "flag")}", index);
        }

        private static SkinItemData Skin(IPlayerData player, List<object> args)
        {
            var skins = player.StaticData.Read<ShipSkinsData>("skins/" + args[0]);
            return ((string)args[1] == "skins" ? skins.Skins : skins.Flags)[Int(args[2])];
        }
    }
}
