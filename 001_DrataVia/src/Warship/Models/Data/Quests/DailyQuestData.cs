/*
 * Daily quest whose Initialize returns an always-active TimeQuestState stamped with player.Now and
 * set up by the trigger, without writing it to player data.
 */
using Common.Models.Data;
using Warship.Models.State.Quests;

namespace Warship.Models.Data.Quests
{
  public class DailyQuestData : QuestData
  {
    public DailyQuestData()
    {
      Weight = 1;
    }

    public int Weight { get; set; }

    public override QuestState Initialize(IPlayerData player)
    {
      var state = new TimeQuestState()
      {
        Active = true,
        Time = player.Now
      };

      Trigger.Initialize(player, state);
      return state;
    }
  }
}
