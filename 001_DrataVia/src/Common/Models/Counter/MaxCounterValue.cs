/*
 * A mutable holder for a single integer count, constructible empty or with a value.
 */
namespace Common.Models.Counter
{
    public class MaxCounterValue
    {
        public int Value { get; set; }

        public MaxCounterValue() {}

        public MaxCounterValue(int value)
        {
            Value = value;
        }
    }
}
