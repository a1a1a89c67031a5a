/*
 * Static pool of daily tasks plus the logic that keeps a player's set of at most MaxCount timed
 * quests, stored at daily as a map from task key to TimeQuestState. A refresh drops states that
 * are inactive and older than ReplaceTime hours, clearing their quest data. It then fills free
 * slots with random tasks whose condition passes and whose labels overlap no held or newly chosen
 * quest. Currents only reads the set, while Update, Execute and Replace refresh it.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Models.Data;
using Common.Models.Results;
using Warship.Models.State.Quests;

namespace Warship.Models.Data.Quests
{
  public class DailyData
  {
    public DailyData()
    {
      MaxCount = 3;
      ReplaceTime = 22; // hours
    }

    private const string Path = "daily";
    public const string Route = "daily/";
    private const string Random = "daily_quest";

    public Dictionary<string, DailyQuestData> Tasks { get; set; }

    public int MaxCount { get; set; }

    public int ReplaceTime { get; set; }

    public bool CheckUpdate(IPlayerData player)
    {
      // A missing state at daily returns false here rather than counting as free slots.
      var currents = player.Read<Dictionary<string, TimeQuestState>>(Path);
      if (currents == null)
      {
        return false;
      }

      if (currents.Count < MaxCount)
      {
        return true;
      }

      // With all slots taken, an update is due only when some inactive quest is older than
      // ReplaceTime, e.g. 23 hours old against 22.
      foreach (var pair in currents)
      {
        if (!pair.Value.Active)
        {
          if (player.Now.Subtract(pair.Value.Time).TotalHours > ReplaceTime)
          {
            return true;
          }
        }
      }

      return false;
    }

    public Dictionary<string, QuestData> Update(IPlayerData player)
    {
      var states = player.Read<Dictionary<string, TimeQuestState>>(Path) ?? new Dictionary<string, TimeQuestState>();
      states = Update(player, states);
      var active = new Dictionary<string, QuestData>();
      foreach (var pair in states)
      {
        DailyQuestData quest;
        // Keys without a task definition are skipped, so the result can be smaller than the stored
        // state.
        if (Tasks.TryGetValue(pair.Key, out quest))
        {
          active.Add(pair.Key, quest);
        }
      }

      return active;
    }

    public Dictionary<string, QuestData> Currents(IPlayerData player)
    {
      var states = player.Read<Dictionary<string, TimeQuestState>>(Path) ?? new Dictionary<string, TimeQuestState>();
      var active = new Dictionary<string, QuestData>();
      foreach (var pair in states)
      {
        DailyQuestData quest;
        if (Tasks.TryGetValue(pair.Key, out quest))
        {
          active.Add(pair.Key, quest);
        }
      }

      return active;
    }

    public ITransactionResult Execute(IPlayerData player)
    {
      var quests = Update(player);
      TransactionResult result = null;
      foreach (var task in quests.Values)
      {
        // Results are combined with |= starting from null, so with no current quests the method
        // returns null.
        result |= task.Execute(player);
      }

      return result;
    }

    public ITransactionResult Replace(IPlayerData player, string questKey)
    {
      var states = player.Read<Dictionary<string, TimeQuestState>>(Path);
      TimeQuestState state;
      if (states.TryGetValue(questKey, out state))
      {
        // An unknown key fails, while a known one is dropped and the set refilled whenever its
        // Time lies before Now. Success is returned either way.
        if (player.Now.Subtract(state.Time).TotalHours > 0)
        {
          states.Remove(questKey);
          Update(player, states);
        }
      }
      else
      {
        return new TransactionResult(false);
      }

      return new TransactionResult(true, string.Empty, null);
    }

    private Dictionary<string, TimeQuestState> Update(IPlayerData player, Dictionary<string, TimeQuestState> states)
    {
      states = ClearOldOrDeactivated(player, states);
      // At most MaxCount fill rounds run, and each round can add several quests, so the count may
      // stay below MaxCount when candidates run out.
      for (var i = 0; states.Count < MaxCount && i < MaxCount; i++)
      {
        states = AppendNewQuest(player, states);
      }

      return states;
    }

    private Dictionary<string, TimeQuestState> ClearOldOrDeactivated(IPlayerData player, Dictionary<string, TimeQuestState> states)
    {
      var newStates = new Dictionary<string, TimeQuestState>();
      foreach (var state in states)
      {
        // Kept while active or younger than ReplaceTime hours, otherwise its quest data is
        // cleared. Every stored key must exist in Tasks or the indexer throws.
        if (state.Value.Active || player.Now.Subtract(state.Value.Time).TotalHours < ReplaceTime)
        {
          newStates.Add(state.Key, state.Value);
        }
        else
        {
          Tasks[state.Key].Clear(player);
        }
      }

      return newStates;
    }

    private Dictionary<string, TimeQuestState> AppendNewQuest(IPlayerData player, Dictionary<string, TimeQuestState> states)
    {
      var candidates = Tasks.Where((tsk) => tsk.Value.Condition == null || tsk.Value.Condition.Check(player));

      var myLabels = new List<string>();
      foreach (var state in states)
      {
        DailyQuestData quest;
        if (Tasks.TryGetValue(state.Key, out quest))
        {
          // Labels of held quests exclude any candidate sharing one, e.g. a held quest labelled
          // gold blocks every other gold task.
          myLabels.AddRange(quest.Labels);
        }
      }

      candidates = candidates.Where((tsk) => !tsk.Value.Labels.Intersect(myLabels).Any()); // Check on diversity
      candidates = candidates.Where((tsk) => !states.ContainsKey(tsk.Key)); // Check on absense
      AddRandom(player, candidates.ToList(), states);

      return states;
    }

    private void AddRandom(IPlayerData player, List<KeyValuePair<string, DailyQuestData>> tasks, Dictionary<string, TimeQuestState> states)
    {
      while (states.Count < MaxCount && tasks.Any())
      {
        var index = player.Random.Range(player, 0, tasks.Count, Random);
        var question = tasks[index];
        tasks.RemoveAt(index);
        states.Add(question.Key, question.Value.Initialize(player) as TimeQuestState);
        // Dropping label-sharing tasks after each pick keeps the new picks distinct from each
        // other as well.
        tasks.RemoveAll((tsk) => tsk.Value.Labels.Intersect(question.Value.Labels).Any()); // Check on diversity
      }
    }
  }
}
