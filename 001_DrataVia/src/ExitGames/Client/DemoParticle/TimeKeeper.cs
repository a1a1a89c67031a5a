/*
 * Decides whether a periodic action is due. ShouldExecute is true once more than Interval
 * milliseconds of Environment.TickCount have passed since the last Reset, or after it was forced
 * true through its setter, and is always false while IsEnabled is off.
 */
namespace ExitGames.Client.DemoParticle
{
    using System;

    public class TimeKeeper
    {
        private bool shouldExecute;
        public TimeKeeper(int interval)
        {
            this.IsEnabled = true;
            this.Interval = interval;
        }

        public int Interval { get; set; }

        public bool IsEnabled { get; set; }

        private int lastExecutionTime = Environment.TickCount;

        public bool ShouldExecute
        {
            get
            {
                return this.IsEnabled && (this.shouldExecute || Environment.TickCount - this.lastExecutionTime > this.Interval);
            }

            set
            {
                this.shouldExecute = value;
            }
        }

        /// <summary>
        /// Callers run this after acting. It clears the forced flag and restarts the interval;
        /// without it ShouldExecute stays true.
        /// </summary>
        public void Reset()
        {
            this.shouldExecute = false;
            this.lastExecutionTime = Environment.TickCount;
        }
    }
}
