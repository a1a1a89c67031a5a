/*
 * Holds a player's accumulated battle statistics: overall totals, chest counts, consumables, and
 * per-mode and per-ship breakdowns keyed by int.
 */
using System;
using System.Collections.Generic;
using Warship.Runtime.State.Resources;

namespace Warship.Models.State
{
    /// <summary>
    /// Inherits every member of Consumables and adds nothing of its own.
    /// </summary>
    public class ConsumablesStatistics : Consumables
    {
        public ConsumablesStatistics() : base() { }
    }
    public class ChestStatistics
    {
        public int Vip { get; set; }
        public int Gold { get; set; }
        public int Silver { get; set; }
        public int Bronze { get; set; }
    }

    public class ModeStatistic
    {
        public int Kills { get; set; }
        public int Wins { get; set; }
    }
    /// <summary>
    /// The per-ship figures mirror the general battle totals kept in Statistics.
    /// </summary>
    public class ShipStatistic
    {
        public int Battles { get; set; }
        public int Damage { get; set; }
        public int Kills { get; set; }
        public int Wins { get; set; }
        public int WinningStreak { get; set; }
    }
    public class Statistics
    {
        #region Information
        public DateTime InitializeTime { get; set; }
        public DateTime LastLoginTime { get; set; }
        public DateTime LastDonate { get; set; }
        /// <summary>
        /// Accuracy is stored as its own int; nothing here derives it from Hits and Shoots.
        /// </summary>
        public int Accuracy { get; set; }
        
        public ConsumablesStatistics Consumables { get; set; }
        #endregion

        #region General Stats
        public int Battles { get; set; }
        public int Damage { get; set; }
        public int Kills { get; set; }
        public int Wins { get; set; }
        public int WinningStreak { get; set; }
        public int Hits { get; set; }
        public int Shoots { get; set; }
        #endregion


        public ChestStatistics Chests { get; set; }


        public Dictionary<int, ModeStatistic> Modes { get; set; }
        public Dictionary<int, ShipStatistic> Ships { get; set; }

        /// <summary>
        /// The constructor creates Chests and both dictionaries; Consumables stays null and the
        /// time fields stay at default DateTime until assigned.
        /// </summary>
        public Statistics()
        {
            Chests = new ChestStatistics();

            Modes = new Dictionary<int, ModeStatistic>();
            Ships = new Dictionary<int, ShipStatistic>();
        }
    }
}
