/*
 * Quest definition made of an optional condition, labels, a reward and a trigger that owns the
 * state path. The state lives in player data at Trigger.Path, with an active flag under /active.
 * Initialize creates and stores the state, Check needs both the flag and the trigger, Execute
 * clears the flag before awarding, and Clear writes a null state.
 */
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Results;
using System.Collections.Generic;
using Warship.Models.Data.Triggers;
using Warship.Models.State.Quests;

namespace Warship.Models.Data.Quests
{
  public class QuestData
  {
    public QuestData()
    {
      Labels = new List<string>();
    }

    public string Name { get; set; }

    public List<string> Labels { get; set; }

    public Condition Condition { get; set; }

    public DynamicTrigger Trigger { get; set; }

    public Common.Models.Reward.Reward Reward { get; set; }


    public string Path
    {
      get
      {
        return Trigger.Path;
      }
    }

    public string Reference
    {
      get
      {
        return Trigger.Reference;
      }
    }

    public virtual QuestState Initialize(IPlayerData player)
    {
      // A quest without a condition starts active, otherwise the condition decides.
      var state = new QuestState()
      {
        Active = Condition == null || Condition.Check(player)
      };

      Trigger.Initialize(player, state);
      player.Update(Trigger.Path, state);

      return state;
    }

    public void Activate(IPlayerData player)
    {
      player.Update(Trigger.Path + "/active", true);
    }

    public bool Check(IPlayerData player)
    {
      var active = player.Read<bool>(Trigger.Path + "/active");
      return active && Trigger.Check(player);
    }

    public bool Active(IPlayerData player)
    {
      var active = player.Read<bool>(Trigger.Path + "/active");
      return active;
    }

    public int Current(IPlayerData player)
    {
      var active = player.Read<bool>(Trigger.Path + "/active");
      // Inactive quests report Trigger.Value instead of the trigger's live GetCurrent reading.
      return active ? Trigger.GetCurrent(player) : Trigger.Value;
    }

    public ITransactionResult Execute(IPlayerData player)
    {
      if (!Check(player))
      {
        return new TransactionResult(false);
      }

      // Deactivating before awarding means a repeated Execute fails Check and grants nothing
      // twice.
      Deactivate(player);
      return Reward.Award(player);
    }

    public void Deactivate(IPlayerData player)
    {
      player.Update(Trigger.Path + "/active", false);
    }

    public void Clear(IPlayerData player)
    {
      player.Update<QuestState>(Trigger.Path, null);
    }
  }
}
