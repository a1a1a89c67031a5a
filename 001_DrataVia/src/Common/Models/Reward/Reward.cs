/*
 * Defines rewards that can be combined and granted to a player. The base Reward can always be
 * granted but fails to award, and subclasses combine, gate or apply concrete changes. AndReward
 * awards each child, ConditionReward checks a condition first, and CounterReward and MoneyReward
 * change player counters and money. RouletteReward awards its non-weighted children, then one
 * weighted child picked by a number the caller supplies. Results of several awards are merged
 * through the += operator on TransactionResult.
 */
using Common.Models.Condition;
using Common.Models.Counter;
using Common.Models.Data;
using Common.Models.Results;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Models.Reward {
    public class AndReward : Reward {
        public List<Reward> Rewards { get; set; }
        public override bool Can(IPlayerData player) {
            // Every child must be grantable; an empty list yields true.
            return Rewards.All(reward => reward.Can(player));
        }

        public override ITransactionResult Award(IPlayerData player, params object[] options) {
            TransactionResult tr = null;
            foreach (var reward in Rewards) {
                tr += (TransactionResult)reward.Award(player, options);
            }
            return new TransactionResult(tr.Success, tr.Result, "Award completed");
        }
    }
    public class ConditionReward : Reward {
        public Condition.Condition Condition { get; set; }
        public Reward Reward { get; set; }
        public override ITransactionResult Award(IPlayerData player, params object[] options) {
            // A null Condition makes the reward unconditional.
            if (Condition != null && !Condition.Check(player))
                return new TransactionResult(false, "Condition not met");
            return Reward.Award(player, options);
        }
    }
    public class CounterReward : Reward {
        public string Reference { get; set; }
        public int Value { get; set; }
        public override ITransactionResult Award(IPlayerData player, params object[] options) {
            // The counter is looked up by Reference in the player's static data and changed by
            // Value, and the counter's own result is returned.
            return player.StaticData.Read<Counter.Counter>(Reference).Change(player, Value);
        }
    }
    public class MoneyReward : ResourceReward {
        public MoneyReward() { }
        public MoneyReward(IDictionary<string, object> data) : base(data) {
            Kind = (string)data["kind"];
            Value = (int)data["value"];
        }

        public override ITransactionResult Award(IPlayerData player, params object[] options) {
            // Runs a transaction on the path money/<Kind> that adds Value to the current purse; if
            // the purse is null, the int? sum stays null.
            return player.Transaction<int?>(string.Format("money/{0}", Kind), purse => purse + Value);
        }
    }
    public abstract class ResourceReward : Reward {
        public string Kind { get; set; }
        public int Value { get; set; }

        protected ResourceReward() { }
        /// <summary>
        /// Reads kind and value from the same dictionary the base reads type from; the entries must
        /// hold a string and a boxed int, or the casts throw.
        /// </summary>
        protected ResourceReward(IDictionary<string, object> data)
            : base(data) {
            Kind = (string)data["kind"];
            Value = (int)data["value"];
        }

        public override abstract ITransactionResult Award(IPlayerData player, params object[] options);
    }
    public class Reward : IReward {
        public string Type { get; set; }
        public Reward() { }
        public Reward(IDictionary<string, object> data) {
            Type = (string)data["type"];
        }

        /// <summary>
        /// Defaults: any player can receive a reward, but a plain Reward with no subclass always
        /// reports failure.
        /// </summary>
        public virtual bool Can(IPlayerData player) {
            return true;
        }
        public virtual ITransactionResult Award(IPlayerData player, params object[] options) {
            return new TransactionResult(false, "Award Failed");
        }
    }
    public class RouletteReward : Reward {
        public List<Reward> Rewards { get; set; }

        public override ITransactionResult Award(IPlayerData player, params object[] options) {
            var variants = new List<WeightReward>();
            // Checked before anything is awarded, so a missing or non-int options[0] leaves the
            // player unchanged.
            if (options == null || options.Length == 0 || !(options[0] is int))
                return new TransactionResult(false, "options[0] lacks range (result of Random.Range on server) parameter!");
            // Awards each grantable non-weighted child at once and fills variants with the
            // grantable WeightReward children, in list order.
            var result = SelectWeightRewards(player, variants, options);
            var randomValue = (int)options[0];
            var rouletteMeta = new Dictionary<string, object>();
            int weightSum = 0;
            for (int i = 0; i < variants.Count; i++) {
                var variant = variants[i];
                weightSum += variant.Weight;
                // Picks the first variant whose running weight sum reaches randomValue. For
                // example, weights 3 and 5 with randomValue 4 give sums 3 then 8, so index 1 is
                // awarded. If that award fails, the loop goes on and tries the next variant.
                if (weightSum >= randomValue) {
                    var itemResult = variant.Reward.Award(player, options);
                    if (itemResult.Success) {
                        result += (TransactionResult)itemResult;
                        // The stored index is a position in the filtered variants list, not in
                        // Rewards.
                        rouletteMeta.Add("reward", i);
                        break;
                    }
                }
            }
            // Success is true here even when no variant was awarded; in that case rouletteMeta has
            // no reward entry.
            return new TransactionResult(true, result?.Result, "Roulette completed", rouletteMeta);
        }

        /// <summary>
        /// Returns the grantable weighted children, the same set Award rolls over, without awarding
        /// anything.
        /// </summary>
        public List<WeightReward> GetVariants(IPlayerData player) {
            var variants = new List<WeightReward>();
            foreach (var reward in Rewards) {
                if (reward.Can(player) && reward is WeightReward) {
                    var weightReward = reward as WeightReward;
                    variants.Add(weightReward);
                }
            }
            return variants;
        }

        private TransactionResult SelectWeightRewards(IPlayerData player, List<WeightReward> variants, params object[] options) {
            TransactionResult result = null;
            foreach (var reward in Rewards) {
                if (reward.Can(player)) {
                    if (reward is WeightReward) {
                        var weightReward = reward as WeightReward;
                        variants.Add(weightReward);
                    }
                    else {
                        result += (TransactionResult)reward.Award(player, options);
                    }
                }
            }
            return result;
        }
    }
}
