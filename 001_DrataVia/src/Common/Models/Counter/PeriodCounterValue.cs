/*
 * A stored count paired with the number of the time bucket it belongs to.
 */
namespace Common.Models.Counter
{
    public class PeriodCounterValue
    {
        public long Period { get; set; }
        public int Value { get; set; }

        public PeriodCounterValue() {}

        public PeriodCounterValue(long period, int value)
        {
            Period = period;
            Value = value;
        }
    }
}
