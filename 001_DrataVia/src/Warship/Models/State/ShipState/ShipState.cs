/*
 * Models the upgradable parts of a ship. Each part keeps a level; PartLevelState also keeps a
 * finish time, so an upgrade raises Level at once while GetLevel reports the old level until that
 * time passes or Speedup clears it. Mount states track an installed name and the names available,
 * and the main and support mounts each carry two cannon states with range, damage and reload
 * levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models.Data;
using Warship.Models.Data.Ship;

namespace Warship.Models.State.ShipState
{
    public class CannonState
    {
        public LevelState Range { get; set; }
        public LevelState Damage { get; set; }
        public LevelState Reload { get; set; }

        public CannonState()
        {
            Range = new LevelState();
            Damage = new LevelState();
            Reload = new LevelState();
        }
    }

    public class LevelState
    {
        public int Level { get; set; }

        public virtual int GetLevel(IPlayerData player)
        {
            return Level;
        }
        /// <summary>
        /// The base upgrade only raises Level by one and ignores both arguments.
        /// </summary>
        public virtual void Upgrade(IPlayerData player, Warship.Models.Data.Ship.PartLevelData nextLevel = null) { Level++; }
    }

    public class MainState : MountState
    {
        public CannonState Ft42 { get; set; }
        public CannonState Ft36 { get; set; }
    }
    public class MountState
    {
        public string Installed { get; set; }
        public string[] Available { get; set; }

        public bool Buy(string premiumPartName)
        {
            // Available must not be null; the array is rebuilt with the new name appended, even
            // when that name is already listed.
            var list = Available.ToList();
            list.Add(premiumPartName);
            Available = list.ToArray();
            return true;
        }
        public bool Install()
        {
            return false;
        }
    }

    public class PartLevelState : LevelState
    {
        public DateTime? Time { get; set; }

        public PartLevelState()
        {
        }
        public PartLevelState(int level)
        {
            Level = level;
        }
        public bool IsUpgrading(IPlayerData player)
        {
            if (!Time.HasValue) return false;
            return Time.Value > player.Now;
        }
        public override int GetLevel(IPlayerData player)
        {
            // While the timer runs, the part still works at the previous level.
            if (IsUpgrading(player)) return Level - 1;
            return Level;
        }
        /// <summary>
        /// Time must have a value. Example: Upgradetime 600 with 150 seconds left gives a ratio of
        /// 4; the ratio grows as the finish nears.
        /// </summary>
        public double GetRatio(IPlayerData player, Warship.Models.Data.Ship.PartLevelData nextLevel)
        {
            var upgrade = (Time.Value - player.Now).TotalSeconds;
            return nextLevel.Upgradetime / upgrade;
        }
        public override void Upgrade(IPlayerData player, Warship.Models.Data.Ship.PartLevelData nextLevel)
        {
            base.Upgrade(player, nextLevel);
            // Level is raised first, and the timer then runs from the player's Now for the next
            // level's Upgradetime in seconds.
            Time = player.Now.Add(TimeSpan.FromSeconds(nextLevel.Upgradetime));
        }
        public void Speedup(IPlayerData player, Warship.Models.Data.Ship.PartLevelData nextLevel)
        {
            // Clearing Time ends the upgrade at once, so GetLevel returns the raised Level.
            Time = null;
        }
    }

    public class StateShip
    {
        public int Battles { get; set; }

        public PartLevelState Handweel { get; set; }
        public PartLevelState Hull { get; set; }
        public MainState Main { get; set; }
        public PartLevelState Sail { get; set; }
        public SupportState Support { get; set; }

        public int Flag { get; set; }
        public int Skin { get; set; }

        public List<int> Skins { get; set; }
        public List<int> Flags { get; set; }		
    }

    public class SupportState : MountState
    {
        public CannonState Ft14 { get; set; }
        public CannonState Ft8 { get; set; }
    }
}
