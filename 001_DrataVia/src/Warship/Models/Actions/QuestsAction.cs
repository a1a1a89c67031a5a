/*
 * Exposes quest execution as the single registered execute action. The private handler takes the
 * quest name from args[0], while the public overload also calls RemoteCall, but only when
 * execution succeeds. Both read the quest definition from quests/<name>.
 */
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.Data.Quests;
using Warship.Models.State.Quests;

namespace Warship.Models.Actions
{
  public class QuestsAction : ActionNode
  {
    public QuestsAction()
      : base(false)
    {
      AddAction("execute", Execute);
    }

    private ITransactionResult Execute(IPlayerData player, object[] args)
    {
      var questName = (string)args[0];
      return ExecuteImpl(player, questName);
    }

    public ITransactionResult Execute(IPlayerData player, string questName)
    {
      var res = ExecuteImpl(player, questName);
      if (res.Success)
      {
        RemoteCall("execute", questName);
      }

      return res;
    }

    private ITransactionResult ExecuteImpl(IPlayerData player, string questName)
    {
      var quest = player.StaticData.Read<QuestData>("quests/" + questName);
      return quest.Execute(player);
    }
  }
}
