/*
 * Quest state extended with a start Time, which DailyData uses to measure a daily quest's age in
 * hours.
 */
using Warship.Models.State.Quests;
using System;

namespace Warship.Models.State.Quests
{
  public class TimeQuestState : QuestState
  {
    public TimeQuestState()
    {
    }

    public TimeQuestState(DateTime time, bool active, int value)
    {
      Time = time;
      Active = active;
      Value = value;
    }

    public DateTime Time { get; set; }
  }
}
