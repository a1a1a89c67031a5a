// Stands in for the game's REST server: the daily gift and a battle's awards. The battle's rules read the modes
// and levels through App.Backend, so that action runs where the server runs in the game's process.
using System;
using Warship.Models.Actions;
using Warship.Models.Data.Awards;

namespace GameServer
{
    public static partial class ActionHandlers
    {
        static partial void AddAwards()
        {
            Handlers["awards/daily/take"] = (player, args) => player.StaticData.Read<DailyGiftData>("awards/daily").Take(player, Convert.ToBoolean(args[0]));
            Handlers["battle/apply_result"] = (player, args) => BattleActions.Apply(player, args[0]);
        }
    }
}
