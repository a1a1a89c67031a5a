using System;
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Counter
{
    /// <summary>
    /// A period counter that restarts at Default in each new time bucket. Changes run in the
    /// player's transaction at Path and return null in place of a total that would go below zero.
    /// </summary>
    public class ResetCounter: PeriodCounter
    {
        public override Int32 GetValue(IPlayerData player)
        {
            var data = player.Read<PeriodCounterValue>(Path);
            var value = UpdateValue(player, data);
            // The read is clamped to Maximum, which matters when Default exceeds it, but the
            // clamped value is not written back.
            value.Value = Math.Min(Maximum, value.Value);
            return value.Value;
        }

        public override ITransactionResult Change(IPlayerData player, Int32 increment)
        {
            return player.Transaction<PeriodCounterValue>(Path, value =>
            {
                var curValue = UpdateValue(player, value);
                var count = curValue.Value;
                count += increment;

                if (count < 0)
                {
                    return null;
                }
                
                // With Maximum 5, a stored 4 and an increment of 3, the total 7 is stored as 5.
                count = Math.Min(Maximum, count);
                curValue.Value = count;
                return curValue;
            });
        }
    }
}
