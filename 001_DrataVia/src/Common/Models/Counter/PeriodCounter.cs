using Common.Models.Data;

namespace Common.Models.Counter
{
    /// <summary>
    /// Base for counters tied to time buckets, where a bucket number is the player's Unix seconds
    /// divided by Period.
    /// </summary>
    public abstract class PeriodCounter: Counter
    {
        public string Path { get; set; }
        public long Period { get; set; }
        public int Default { get; set; }
        public int Maximum { get; set; }

        internal PeriodCounterValue UpdateValue(IPlayerData player, PeriodCounterValue value)
        {
            // With Period 86400, a time of 172800 seconds falls in bucket 2.
            var period = player.ToUnixTimeSeconds() / Period;
            if (value == null)
            {
                return new PeriodCounterValue(period, Default);
            }
            
            // A value from this bucket or a later one comes back as the same object; an older one
            // is replaced by a fresh Default value.
            if (period <= value.Period)
            {
                return value;
            }

            return new PeriodCounterValue(period, Default);
        }
    }
}
