/*
 * Settles a player's stored state after a battle and pays out battle rewards. ApplyResult writes
 * the reported ammo, consumables, buffs and statistics as separate player transactions and folds
 * each outcome into one TransactionResult. Apply reads the mode's award tables and builds a
 * multiplier from morale steps and the premium and commercial factor. It then decrements the
 * ship's battles counter and grants the reward only when damage was dealt. The data classes hold
 * the award configuration attached to a battle mode.
 */
using Common.Models.Data;
using Common.Models.Results;
using System.Linq;
using Warship.PhotonPlugin.Common;
using Warship.Models.State;
using Warship.Models.State.ShipState;
using Warship.Runtime.State.Resources;
using Warship.Models.Data.Procedure;
using System.Collections.Generic;
using System;
using Warship.Models.Builders;
using Common.Models.CommonResources;
using Common.Models.Price;
using Common.Models.Reward;

namespace Warship.Models.Data.Awards
{
    /// <summary>
    /// Scaling factors passed to reward and effect code; Apply sets Experience and Silver to the
    /// same value.
    /// </summary>
    public class MultiplierAward 
    {
        public double Experience { get; set; }
        public double Silver { get; set; }
    }

    /// <summary>
    /// One threshold step: its Award counts once the player's morale reaches Value.
    /// </summary>
    public class StepAward
    {
        public int Value { get; set; }
        public double Award { get; set; }
    }

    public class AwardParams
    {
        public MultiplierAward Casual { get; set; }
        public MultiplierAward Commercial { get; set; }
        public MultiplierAward Premium { get; set; }
        public List<StepAward> Morale { get; set; }
    }
    
    public class BattleModeAwardsData
    {
        public AndReward Casual { get; set; }
        public AndReward Premium { get; set; }
    }

    public class BattleAwardsData
    {
        public BattleModeAwardsData Main { get; set; }
        public Effects.Effect PremiumEffects { get; set; }
        public Reward Special { get; set; }
        public List<StepAward> Morale { get; set; }
    }

    public class WarshipBattleModeData : Runtime.Data.Map.BattleModeData
    {
        public BattleAwardsData Awards { get; set; }
    } 
    
    public static class BattleAwards
    {
        /// <summary>
        /// Sums the Award of every step whose Value the morale meets or exceeds. With steps (0,
        /// 1.0) and (50, 0.2), a morale of 60 gives 1.2, and a morale of 30 gives 1.0.
        /// </summary>
        public static double GetMoraleMult(IPlayerData player, WarshipBattleModeData battleMode)
        {
            // A missing morale record reads as 0, so only steps with Value at or below zero count.
            var morale = player.Read<RecoveryResourceValue>("morale")?.GetValue(player) ?? 0;
            return battleMode.Awards.Morale.Where((step) => morale >= step.Value).Sum((step) => step.Award);
        }

        public static ITransactionResult ApplyResult(IPlayerData player, Runtime.IO.BattleResult battle)
        {
            // Starts as a success, and each later transaction outcome is combined into it with +=.
            TransactionResult result = new TransactionResult(true, "Consumabels applied");

            if (battle.Ammo != null)
            {
                // Only Bomb is taken from the battle report; the other stored ammo fields keep
                // their values.
                result += (TransactionResult)(player.Transaction<Ammo>("ammo", (a) =>
                {
                    a.Bomb = battle.Ammo.Bomb;
                    return a;
                }));
            }

            if (battle.Consumables != null)
            {
                // The stored consumables are read before they are overwritten below, so the
                // difference gives what was used in battle.
                var current = player.Read<Consumables>("consumables");
                result += (TransactionResult)(player.Transaction<ConsumablesStatistics>("statistics/consumables", (c) =>
                {
                    ConsumablesStatistics statistics = c ?? new ConsumablesStatistics();
                    // With 5 stored planks and 3 reported, 2 are added. A higher reported count
                    // clamps to 0, so gains never count as negative use.
                    statistics.Plank += Math.Max(0, current.Plank - battle.Consumables.Plank);
                    statistics.Sailcloth += Math.Max(0, current.Sailcloth - battle.Consumables.Sailcloth);
                    statistics.SpeedBuff += Math.Max(0, current.SpeedBuff - battle.Consumables.SpeedBuff);
                    return statistics;
                }));
                // Replaces the stored consumables wholesale with the battle's reported values.
                result += (TransactionResult)(player.Transaction<Consumables>("consumables", (o) =>
                {
                    return battle.Consumables;
                }));
            }

            if (battle.Buffs != null)
            {
                result += (TransactionResult)(player.Transaction<Buffs>("buffs", (o) =>
                {
                    return battle.Buffs;
                }));
            }
            // A battle with no damage and no win leaves all statistics untouched, including both
            // streaks.
            if (battle.Statistics.Damage > 0 || battle.Statistics.Win)
            {
                result += (TransactionResult)(player.Transaction<Statistics>("statistics", (statistics) =>
                {
                    // The global battle count rises for any recorded battle, but the per-ship
                    // Battles count rises only when damage was dealt.
                    statistics.Battles += 1;
                    if (battle.Statistics.Win)
                    {
                        statistics.Wins += 1;
                        // The streak is signed: positive counts consecutive wins, and negative
                        // counts consecutive losses. A win after a streak of -3 resets it to 0 and
                        // then sets it to 1.
                        if (statistics.WinningStreak < 0)
                            statistics.WinningStreak = 0;
                        statistics.WinningStreak += 1;

                        // Ship and mode entries are created on demand before each access, because
                        // any branch may be the first to touch them.
                        if (!statistics.Ships.ContainsKey(battle.Ship))
                            statistics.Ships[battle.Ship] = new ShipStatistic();
                        statistics.Ships[battle.Ship].Wins += 1;
                        if (statistics.Ships[battle.Ship].WinningStreak < 0)
                            statistics.Ships[battle.Ship].WinningStreak = 0;
                        statistics.Ships[battle.Ship].WinningStreak += 1;

                        if (!statistics.Modes.ContainsKey(battle.Mode))
                            statistics.Modes[battle.Mode] = new ModeStatistic();                        
                        statistics.Modes[battle.Mode].Wins += 1;
                    }
                    else
                    {
                        // A loss after a streak of 2 resets it to 0 and then sets it to -1. Mode
                        // statistics record only wins and kills.
                        if (statistics.WinningStreak > 0)
                            statistics.WinningStreak = 0;
                        statistics.WinningStreak -= 1;

                        if (!statistics.Ships.ContainsKey(battle.Ship))
                            statistics.Ships[battle.Ship] = new ShipStatistic();
                        if (statistics.Ships[battle.Ship].WinningStreak > 0)
                            statistics.Ships[battle.Ship].WinningStreak = 0;
                        statistics.Ships[battle.Ship].WinningStreak -= 1;
                    }

                    if (battle.Statistics.Damage > 0)
                    {
                        statistics.Damage += battle.Statistics.Damage;

                        if (!statistics.Ships.ContainsKey(battle.Ship))
                            statistics.Ships[battle.Ship] = new ShipStatistic();
                        statistics.Ships[battle.Ship].Battles += 1;
                        statistics.Ships[battle.Ship].Damage += battle.Statistics.Damage;
                    }

                    if (battle.Statistics.Kills > 0)
                    {
                        statistics.Kills += battle.Statistics.Kills;

                        if (!statistics.Ships.ContainsKey(battle.Ship))
                            statistics.Ships[battle.Ship] = new ShipStatistic();
                        statistics.Ships[battle.Ship].Kills += battle.Statistics.Kills;
                        if (!statistics.Modes.ContainsKey(battle.Mode))
                            statistics.Modes[battle.Mode] = new ModeStatistic();
                        statistics.Modes[battle.Mode].Kills += battle.Statistics.Kills;
                    }

                    return statistics;
                }));
            }
            return result;
        }

        public static ITransactionResult Apply(IPlayerData player, Runtime.IO.BattleStoreResult battle, params object[] args)
        {
            // The indexer lookup requires the battle's mode to be registered.
            WarshipBattleModeData battleMode = DrataVia.App.Backend.Modes[battle.Mode];

            int damage = battle.Stats.Damage;

            double moraleMult = GetMoraleMult(player, battleMode);

            bool isPremium = player.Read<Models.State.Resources.Premium>("premium").IsActive(player);
            AndReward reward = isPremium ? battleMode.Awards.Main.Premium : battleMode.Awards.Main.Casual;
            int commercial = Commercial(isPremium, args);
            // The commercial factor scales the morale multiplier: morale 1.2 with a premium
            // commercial battle gives 1.2 × 4 = 4.8.
            moraleMult *= commercial;

            // Decrements the ship's remaining battles without going below zero. A null count stays
            // null, because null > 0 is false.
            var result = (TransactionResult)(player.Transaction<int?>(string.Format("ships/{0}/battles", battle.Ship), (battles) =>
            {
                if (battles > 0)
                    return battles - 1;
                return battles;
            }));

            // Without damage there is no reward and no effect, but the battles counter above is
            // still decremented.
            if (damage > 0)
            {
                MultiplierAward multiplier = new MultiplierAward()
                {
                    Experience = moraleMult,
                    Silver = moraleMult
                };

                var state = player.Read<StateShip>(string.Format("ships/{0}", battle.Ship));

                if (state != null)
                {
                    // Ship effects act on the multiplier before the reward uses it, and only when
                    // the ship state exists.
                    BattleEntityBuilder.ApplyEffects(player, state, multiplier);
                }
                result += reward.Award(player, battle.Stats, multiplier);
            }

            return result;
        }

        /// <summary>
        /// Maps premium status and the commercial flag in args[0] to a factor: 4 for both, 2 for
        /// either one, and 1 for neither. With no args the factor is 1, even for premium players.
        /// </summary>
        public static int Commercial(bool isPremium, params object[] args)
        {
            if (args == null || !args.Any())
                return 1;
            bool commercial = (bool)args[0];

            if (isPremium)
            {
                if (commercial)
                    return 4;
                return 2;
            }
            if (commercial)
                return 2;
            return 1;

        }
    }
}
