/*
 * A counter that gains Increment units for every whole Period seconds since its stored time, up to
 * Maximum. Reads and changes both first apply the elapsed periods through UpdateValue. A change
 * then adds its increment in the player's transaction at Path, returns null in place of a total
 * below zero, and clamps at Maximum. A missing value starts at Default with the player's current
 * time.
 */
using System;
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Counter
{
    public class TimerCounter : Counter
    {
        public string Path { get; set; }
        public int Period { get; set; }
        public int Increment { get; set; }
        public int Default { get; set; }
        public int Maximum { get; set; }

        public TimerCounter()
        {
            // Without this, Increment would be zero and elapsed periods would add nothing.
            Increment = 1;
        }

        public override Int32 GetValue(IPlayerData player)
        {
            var data = player.Read<TimeCounterValue>(Path);
            // The updated value is only returned here; no transaction writes it.
            var value = UpdateValue(player, data);
            return value.Value;
        }

        public override ITransactionResult Change(IPlayerData player, Int32 increment)
        {
            return player.Transaction<TimeCounterValue>(Path, value =>
            {
                var curValue = UpdateValue(player, value);
                // UpdateValue has already capped the count at Maximum, so a spend is measured from
                // the capped amount.
                curValue.Value += increment;
                if (curValue.Value < 0)
                {
                    return null;
                }
                
                curValue.Value = Math.Min(curValue.Value, Maximum);
                return curValue;
            });
        }

        /// <summary>
        /// Mutates the stored value in place and moves its time forward by the whole periods applied.
        /// </summary>
        private TimeCounterValue UpdateValue(IPlayerData player, TimeCounterValue value)
        {
            var curTime = player.Now;
            
            if (value == null)
            {
                return new TimeCounterValue(curTime, Default);
            }

            var diff = curTime - value.Time;
            // With Period 60 and 150 seconds passed, count is 2; the leftover 30 seconds are
            // kept because Time only advances by the whole periods applied.
            var count = (int) Math.Floor(diff.TotalSeconds / Period);
            value.Value += count * Increment;
            value.Value = Math.Min(value.Value, Maximum);
            // When full, Time resets to now, so time spent at Maximum earns nothing and the next
            // unit arrives a full Period after the count drops below it.
            value.Time = value.Value >= Maximum ? curTime : value.Time + TimeSpan.FromSeconds(count * (double) Period);
            return value;
        }
    }
}
