using System;

namespace Common.Models.Counter
{
    /// <summary>
    /// A stored count paired with the time up to which timed increments have been applied.
    /// </summary>
    public class TimeCounterValue
    {
        public DateTime Time { get; set; }
        public int Value { get; set; }

        public TimeCounterValue() {}

        public TimeCounterValue(DateTime time, int value)
        {
            Time = time;
            Value = value;
        }
    }
}
