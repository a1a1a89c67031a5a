// Stands in for the game's REST server: the daily gift and a battle's awards. The battle's rules read the modes
// and levels through App.Backend, so that action runs where the server runs in the game's process.
using System;
using System.Collections.Generic;
using Common.Models.Results;
using Warship.Models.Data.Awards;
using Warship.Runtime.IO;

namespace GameServer
{
    public static partial class ActionHandlers
    {
        static partial void AddAwards()
        {
            Handlers["awards/daily/take"] = (player, args) => player.StaticData.Read<DailyGiftData>("awards/daily").Take(player, Convert.ToBoolean(args[0]));
            Handlers["battle/apply_result"] = (player, args) =>
            {
                var results = player.Read<List<BattleStoreResult>>("battleResults");
                if (results == null || results.Count == 0)
                {
                    return new TransactionResult(false, "No results");
                }

                results.Sort();
                var result = new TransactionResult(true, "Apply result after battle");
                foreach (var battle in results)
                {
                    result += (TransactionResult)BattleAwards.Apply(player, battle, args[0]);
                }

                player.Update("battleResults", new List<BattleStoreResult>());
                return result;
            };
        }
    }
}
