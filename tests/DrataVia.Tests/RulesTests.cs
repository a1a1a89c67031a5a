/*
 * Each test that needs a player builds its own document with NewPlayer, then runs one rule on it
 * and reads the result back by path, such as "money/gold". Prices check and take from the money,
 * rewards add to it or draw from the stored random streams, counters keep their values and times
 * under their own paths, and conditions read the document's clock. The remaining tests use no
 * document: results combine with operators, numbers turn into Roman numerals, and a command
 * sequence starts each command only after the one before it reports done.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Client.Data;
using Common.Models.Condition;
using Common.Models.Counter;
using Common.Models.Price;
using Common.Models.Results;
using Common.Models.Reward;
using Warship.Models.Data.Market;
using Warship.Models.State.Resources;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The rules layer (Common.Models, Warship.Models) run on the player's document.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// The numbers asserted below come from this start. Gold is as given, silver is always 100
        /// and the "root" random stream is seeded 7, so a 5-silver reward reads back as 105.
        /// </summary>
        static PlayerData NewPlayer(int gold = 10)
        {
            var player = new PlayerData(new CommonData());
            player.Update("money", new Money { Gold = gold, Silver = 100 });
            player.Update("randoms", new Dictionary<string, int> { ["root"] = 7 });
            return player;
        }

        [Fact]
        public void PriceIsPaidFromThePurseAndRefusedWhenShort()
        {
            var player = NewPlayer(gold: 10);
            // Paying 7 of 10 gold leaves 3. The second check and payment then face 3 < 7, so both
            // are refused and the purse stays at 3.
            var price = new MoneyPrice { Kind = "gold", Value = 7 };

            Assert.True(price.Check(player));
            Assert.True(price.Pay(player).Success);
            Assert.Equal(3, player.Read<int>("money/gold"));

            Assert.False(price.Check(player));
            var refused = price.Pay(player);
            Assert.False(refused.Success);
            Assert.Equal("Not enough money", refused.Message);
            Assert.Equal(3, player.Read<int>("money/gold"));
        }

        [Fact]
        public void ShopItemWithAFreePriceGivesItsReward()
        {
            var player = NewPlayer(gold: 10);
            // DefaultPrice takes nothing: gold stays at 10 while the reward lifts silver from 100
            // to 105.
            var item = new ShopItem { Price = new DefaultPrice(), Reward = new MoneyReward { Kind = "silver", Value = 5 } };

            var result = item.Buy(player);

            Assert.True(result.Success);
            Assert.Equal(105, player.Read<int>("money/silver"));
            Assert.Equal(10, player.Read<int>("money/gold"));
        }

        [Fact]
        public void RewardIsGrantedAndRefusedWithoutAPurse()
        {
            var player = NewPlayer(gold: 10);

            Assert.True(new MoneyReward { Kind = "gold", Value = 5 }.Award(player).Success);
            Assert.Equal(15, player.Read<int>("money/gold"));

            // The money has no "rubies" entry, so the award fails and creates none, which is why
            // the read as int? is null.
            Assert.False(new MoneyReward { Kind = "rubies", Value = 5 }.Award(player).Success);
            Assert.Null(player.Read<int?>("money/rubies"));

            // The AND fails on its rubies part, but its gold part is still granted (15 to 20).
            // Parts already given are not taken back.
            var both = new AndReward { Rewards = new List<Reward> { new MoneyReward { Kind = "gold", Value = 5 }, new MoneyReward { Kind = "rubies", Value = 5 } } };
            Assert.False(both.Award(player).Success);
            Assert.Equal(20, player.Read<int>("money/gold"));
        }

        [Fact]
        public void RangeRewardDrawsTheSameAmountForTheSameStream()
        {
            // Both documents start with the same root seed of 7, so the same draw gives them the
            // same amount. The range checked is 10 to 19, so Max is never reached. The draw also
            // moves the stored root value away from 7.
            var first = NewPlayer(gold: 0);
            var second = NewPlayer(gold: 0);
            var reward = new RangeMoneyReward { Kind = "gold", Min = 10, Max = 20, Random = "chest" };

            reward.Award(first);
            reward.Award(second);

            var gold = first.Read<int>("money/gold");
            Assert.InRange(gold, 10, 19);
            Assert.Equal(gold, second.Read<int>("money/gold"));
            Assert.NotEqual(7, first.Read<Dictionary<string, int>>("randoms")["root"]);
        }

        [Fact]
        public void RouletteAwardsTheVariantWhoseWeightReachesTheRoll()
        {
            var player = NewPlayer(gold: 0);
            var roulette = new RouletteReward
            {
                Rewards = new List<Reward>
                {
                    new MoneyReward { Kind = "silver", Value = 1 },
                    new WeightReward { Weight = 3, Reward = new MoneyReward { Kind = "gold", Value = 1 } },
                    new WeightReward { Weight = 5, Reward = new MoneyReward { Kind = "gold", Value = 10 } },
                    new WeightReward { Weight = 2, Reward = new MoneyReward { Kind = "gold", Value = 100 } },
                }
            };

            // With a roll of 4 and weights 3, 5 and 2, the running total is 3 (< 4) and then 8 (>=
            // 4). The second weighted variant (index 1, 10 gold) wins. The unweighted silver
            // reward is paid as well (100 to 101), and it is not counted among the 3 variants.
            var result = roulette.Award(player, 4);

            Assert.True(result.Success);
            Assert.Equal(1, result.Info["reward"]);
            Assert.Equal(10, player.Read<int>("money/gold"));
            Assert.Equal(101, player.Read<int>("money/silver"));
            Assert.Equal(3, roulette.GetVariants(player).Count);
        }

        [Fact]
        public void RouletteWithoutARollIsRefused()
        {
            var roulette = new RouletteReward { Rewards = new List<Reward>() };

            // An Award call with no roll is refused, even though there is nothing to choose from.
            Assert.False(roulette.Award(NewPlayer()).Success);
        }

        [Fact]
        public void ResetCounterIsTakenOncePerPeriodAndResetsInTheNext()
        {
            var player = NewPlayer();
            // The counter holds 1 per 86400-second period. The first take goes from 1 to 0, and
            // the second would go below 0 and is refused.
            var counter = new ResetCounter { Path = "daily/requirement", Period = 86400, Default = 1, Maximum = 1 };

            Assert.True(counter.Change(player, -1).Success);
            Assert.False(counter.Change(player, -1).Success);
            Assert.Equal(0, counter.GetValue(player));

            var stored = player.Read<PeriodCounterValue>("daily/requirement");
            // Moving the stored period one back makes the current period a new one, so the value
            // reads as the Default of 1 again.
            player.Update("daily/requirement", new PeriodCounterValue(stored.Period - 1, 0));
            Assert.Equal(1, counter.GetValue(player));
        }

        [Fact]
        public void TimerCounterRefillsEachPeriodUpToItsMaximum()
        {
            var player = NewPlayer();
            var counter = new TimerCounter { Path = "energy", Period = 60, Maximum = 5 };

            // 150 s ago with a value of 1 and a 60 s period, two whole periods have passed, so the
            // value is 1 + 2 = 3.
            player.Update("energy", new TimeCounterValue(player.Now.AddSeconds(-150), 1));
            var start = player.Read<TimeCounterValue>("energy").Time;
            Assert.Equal(3, counter.GetValue(player));
            Assert.True(counter.Change(player, -1).Success);
            // The 30 seconds past the second period count toward the next one.
            Assert.Equal(start.AddSeconds(120), player.Read<TimeCounterValue>("energy").Time);

            // An hour holds 60 periods, but the value stops at the Maximum of 5. Taking 6 from 5
            // is refused.
            player.Update("energy", new TimeCounterValue(player.Now.AddHours(-1), 1));
            Assert.Equal(5, counter.GetValue(player));
            Assert.False(counter.Change(player, -6).Success);
        }

        [Fact]
        public void MaxCounterRisesFromNothingStoredStopsAtItsMaximumAndRefusesToGoBelowZero()
        {
            var player = NewPlayer();
            // With nothing stored, the value starts at 0.
            var counter = new MaxCounter { Path = "awards/daily/day/value", Maximum = 28 };

            Assert.True(counter.Change(player, 1).Success);
            Assert.Equal(1, counter.GetValue(player));
            // 1 - 2 would be -1, so the change is refused and the value stays 1. Adding 30
            // succeeds but stops at 28.
            Assert.False(counter.Change(player, -2).Success);
            Assert.Equal(1, counter.GetValue(player));
            Assert.True(counter.Change(player, 30).Success);
            Assert.Equal(28, counter.GetValue(player));
        }

        [Fact]
        public void ConditionsHoldInsideTheirWindowAndAll()
        {
            var player = NewPlayer();
            // An EndDate of MinValue leaves the window open: the condition holds from a day ago
            // with no end.
            var open = new DateCondition { StartDate = player.Now.AddDays(-1), EndDate = DateTime.MinValue };
            var over = new DateCondition { StartDate = player.Now.AddDays(-2), EndDate = player.Now.AddDays(-1) };

            Assert.True(open.Check(player));
            Assert.False(over.Check(player));
            Assert.True(new AndCondition { Conditions = new List<Condition> { open, new BoolCondition { Flag = true } } }.Check(player));
            // A BoolCondition without Flag set fails, so the AND fails even though the open window
            // holds.
            Assert.False(new AndCondition { Conditions = new List<Condition> { open, new BoolCondition() } }.Check(player));
        }

        [Fact]
        public void ResultsCombineWithAndOr()
        {
            var paid = new TransactionResult(true, new Dictionary<string, object> { ["a"] = 1 });
            var refused = new TransactionResult(false, new Dictionary<string, object> { ["a"] = 2, ["b"] = 3 });

            // + combines as AND and | as OR, and their result dictionaries merge. In the OR, the
            // right operand's value wins for the shared key "a" (2). The AND keeps "b", which only
            // the right operand has.
            var both = paid + refused;
            var either = paid | refused;

            Assert.False(both.Success);
            Assert.True(either.Success);
            Assert.Equal(2, either.Result["a"]);
            Assert.Equal(3, both.Result["b"]);
            // Adding null gives back the left result itself, not a copy.
            Assert.Same(paid, paid + (TransactionResult)null);
        }

        [Fact]
        public void NumbersAreWrittenInRomanNumerals()
        {
            var converter = new ArabicToRomanConverter();

            // 1994 = M + CM + XC + IV, so each subtractive pair is written before the smaller
            // units.
            Assert.Equal("MCMXCIV", converter.Convert(1994));
            Assert.Equal("IV", converter.Convert(4));
        }

        /// <summary>
        /// DoCommand only logs its start, together with the log's size at that moment. The command
        /// reports done only when the test calls Finish, so the test decides when the sequence
        /// moves on.
        /// </summary>
        class LaterCommand : Command
        {
            public readonly List<string> Log;
            public LaterCommand(List<string> log) { Log = log; }
            public override void DoCommand() => Log.Add("start " + Log.Count);
            public void Finish() => OnDoneCommand();
        }

        [Fact]
        public void SequenceStartsEachCommandWhenTheOneBeforeIsDone()
        {
            var log = new List<string>();
            var first = new LaterCommand(log);
            var second = new LaterCommand(log);
            var sequence = new ProcSequenceCommands();
            var done = false;
            sequence.AddCommand(first);
            sequence.AddCommand(second);
            sequence.AllCommandsDone += (s, e) => done = true;

            // Only the first command starts at once. The second starts only after first.Finish,
            // and AllCommandsDone is raised only once the last command finishes.
            sequence.StartExecute();
            Assert.Single(log);

            first.Finish();
            Assert.Equal(2, log.Count);
            Assert.False(done);

            second.Finish();
            Assert.True(done);
        }
    }
}
