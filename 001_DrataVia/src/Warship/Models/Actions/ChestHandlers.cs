/*
 * Opens one of a player's chests by checking the count stored at chests/<name>, awarding the
 * reward of the static chest definition under the same key, and writing back the count less one.
 * The award and the count update results are joined with the + operator.
 */
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Reward;
using Common.Models.Results;
using Newtonsoft.Json;
using Warship.Models.Data.Chest;

namespace Warship.Models.Actions
{
    class ChestHandlers
    {
        public ChestHandlers()
        {

        }

        public static ITransactionResult OpenChestOld(IPlayerData player, string chestName)
        {
            var path = "chests/" + chestName;
            var chestCountObj = player.Read<int?>(path);
            // A missing or non-positive count fails before anything is awarded or changed.
            if (chestCountObj == null || (chestCountObj != null && chestCountObj <= 0))
            {
                return new TransactionResult(false, "No chest", null);
            }

            var chest = player.StaticData.Read<ChestData>("chests/" + chestName);
            var res = (TransactionResult)chest.Reward.Award(player);
            chestCountObj--;
            var res2 = (TransactionResult)player.Update(path, chestCountObj);

            return res + res2;
        }
    }
}
