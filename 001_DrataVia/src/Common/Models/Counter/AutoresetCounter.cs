/*
 * A period counter whose count carries into later time buckets until more than Duration buckets
 * separate the stored bucket from the current one; after that it falls back to Default. Reads and
 * changes both pass the stored value through Update, and changes run in the player's transaction
 * at Path.
 */
using System;
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Counter
{
    public class AutoresetCounter : PeriodCounter
    {
        public int Duration { get; set; }

        public override Int32 GetValue(IPlayerData player)
        {
            var data = player.Read<PeriodCounterValue>(Path);

            return Update(player, data).Value;
        }

        private PeriodCounterValue Update(IPlayerData player, PeriodCounterValue value)
        {
            var newValue = UpdateValue(player, value);
            
            // With Duration 2 and a stored bucket 100 holding 5, bucket 102 keeps 5, because 100 +
            // 2 >= 102, and bucket 103 gets Default; storing a change moves the stored bucket
            // forward, so the gap counts from the last change.
            if (value != null && value.Period + Duration >= newValue.Period)
            {
                newValue.Value = value.Value;
            }

            return newValue;
        }

        public override ITransactionResult Change(IPlayerData player, Int32 increment)
        {
            return player.Transaction<PeriodCounterValue>(Path, value =>
            {
                var curValue = Update(player, value);
                var count = curValue.Value;
                count += increment;

                // A negative total returns null in place of a new value, and a total above Maximum
                // is cut down to Maximum.
                if (count < 0)
                {
                    return null;
                }
                
                count = Math.Min(Maximum, count);
                curValue.Value = count;
                return curValue;
            });
        }
    }
}
