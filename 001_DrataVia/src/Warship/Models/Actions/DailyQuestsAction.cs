/*
 * Registers three named daily-quest operations (replace, execute and update) on an ActionNode.
 * Each has a private handler that takes an object[] argument array and is reached through its
 * registered name, plus a public typed overload. Both forms run the same Impl method, but only the
 * public overload calls RemoteCall with the action name after a success. The Impl methods read the
 * static DailyData under daily and delegate to it, or to one task definition under
 * daily/tasks/<key>.
 */
using System.Collections.Generic;

using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Data.Quests;
using Warship.Models.State.Quests;

namespace Warship.Models.Actions
{
  public class DailyQuestsAction : ActionNode
  {
    public DailyQuestsAction()
      : base(false)
    {
      AddAction("replace", Replace);
      AddAction("execute", Execute);
      AddAction("update", Update);
    }

    private ITransactionResult Update(IPlayerData player, object[] args)
    {
      Dictionary<string, QuestData> quests;
      return UpdateImpl(player, out quests);
    }

    public ITransactionResult Update(IPlayerData player, out Dictionary<string, QuestData> quests)
    {
      var res = UpdateImpl(player, out quests);
      if (res.Success)
      {
        RemoteCall("update");
      }

      return res;
    }

    private ITransactionResult UpdateImpl(IPlayerData player, out Dictionary<string, QuestData> quests)
    {
      var daily = player.StaticData.Read<DailyData>("daily");
      // quests gets the current set first, so callers still receive the present quests when
      // CheckUpdate says no refresh is due.
      quests = daily.Currents(player);
      if (!daily.CheckUpdate(player))
      {
        return new TransactionResult(false);
      }

      quests = daily.Update(player);
      return new TransactionResult(true);
    }

    private ITransactionResult Replace(IPlayerData player, object[] args)
    {
      // args[0] must be the quest key, and the string cast throws on any other type.
      var questKey = (string)args[0];
      return ReplaceImpl(player, questKey);
    }

    public ITransactionResult Replace(IPlayerData player, string questKey)
    {
      var res = ReplaceImpl(player, questKey);
      if (res.Success)
      {
        RemoteCall("replace", questKey);
      }

      return res;
    }

    private ITransactionResult ReplaceImpl(IPlayerData player, string questKey)
    {
      var daily = player.StaticData.Read<DailyData>("daily");
      return daily.Replace(player, questKey);
    }


    private ITransactionResult Execute(IPlayerData player, object[] args)
    {
      var questKey = (string)args[0];
      return ExecuteImpl(player, questKey);
    }

    public ITransactionResult Execute(IPlayerData player, string questKey)
    {
      var res = ExecuteImpl(player, questKey);
      if (res.Success)
      {
        RemoteCall("execute", questKey);
      }

      return res;
    }

    private ITransactionResult ExecuteImpl(IPlayerData player, string questKey)
    {
      var quest = player.StaticData.Read<DailyQuestData>("daily/tasks/" + questKey);
      return quest.Execute(player);
    }
  }
}
