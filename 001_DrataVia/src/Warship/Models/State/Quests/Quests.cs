namespace Warship.Models.State.Quests
{
    /// <summary>
    /// Progress value plus whether the quest currently counts.
    /// </summary>
    public class QuestState : TriggerState
    {
        public bool Active { get; set; }
    }

    public class TriggerState
    {
        public int Value { get; set; }
    }
}
