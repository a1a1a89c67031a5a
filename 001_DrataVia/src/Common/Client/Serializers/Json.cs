/*
 * Turns the server's JSON into objects and back. The seven factories are built first, and Settings
 * then wraps each one in a FactoryConverter for its base type. Only after that does the static
 * constructor register the concrete classes under their type keys. The converters keep the same
 * factory objects, so these later registrations reach them. Deserialize and Serialize run
 * JsonConvert with Settings, and Serializer is a JsonSerializer made from those same settings. The
 * first use of any member of Json runs all of this before that member is used.
 */
using Common.Models.Condition;
using Common.Models.Counter;
using Common.Models.Factory;
using Common.Models.Price;
using Common.Models.Reward;
using DrataVia;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Warship.Models.Conditions;
using Warship.Models.Data.Effects;
using Warship.Models.Data.Triggers;
using Warship.Models.Messages;
using Warship.Models.Prices;
using Warship.Models.Rewards;

namespace Common.Client.Serializers
{
    /// <summary>
    /// The JSON of the game's server: camelCase names, dictionary keys as they are; a price, reward,
    /// condition, counter, trigger, effect or message is made as the class its "type" names.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// Each factory maps key strings to classes, and the keys belong to one factory only: "and"
        /// gives AndRewardView here, AndPrice among prices and AndCondition among conditions.
        /// </summary>
        public static readonly RewardFactory Rewards = new RewardFactory();
        public static readonly PriceFactory Prices = new PriceFactory();
        public static readonly ConditionFactory Conditions = new ConditionFactory();
        public static readonly CounterFactory Counters = new CounterFactory();
        public static readonly Factory<Trigger> Triggers = new Factory<Trigger>();
        public static readonly Factory<Effect> Effects = new Factory<Effect>();
        public static readonly Factory<IMessage> Messages = new Factory<IMessage>();

        /// <summary>
        /// Must stay below the factory fields, because static field initializers run in the order
        /// they are written; placed above them, the converters would get null factories.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            Converters =
            {
                new FactoryConverter<IReward>(Rewards),
                new FactoryConverter<IPrice>(Prices),
                new FactoryConverter<ICondition>(Conditions),
                new FactoryConverter<ICounter>(Counters),
                new FactoryConverter<Trigger>(Triggers),
                new FactoryConverter<Effect>(Effects),
                new FactoryConverter<IMessage>(Messages)
            }
        };

        /// <summary>
        /// Built once from Settings, so it shares the same converter instances and camelCase
        /// resolver, for reading or writing through a JsonSerializer rather than through strings.
        /// </summary>
        public static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        /// <summary>
        /// Runs after every field initializer above and before any member of Json is first used, so
        /// a factory is never reached through Json without its classes.
        /// </summary>
        static Json()
        {
            // The key is the value of a JSON object's "type"; a new subclass must be registered
            // here under the key that the server writes.
            Rewards.Register<AndRewardView>("and");
            Rewards.Register<ConditionReward>("condition");
            Rewards.Register<CounterReward>("counter");
            Rewards.Register<MoneyRewardView>("money");
            Rewards.Register<RangeMoneyReward>("range_money");
            Rewards.Register<RouletteReward>("roulette");
            Rewards.Register<WeightReward>("weight");
            Rewards.Register<AmmoRewardView>("ammo");
            Rewards.Register<BattleKillsReward>("battle_kills");
            Rewards.Register<BuffReward>("buff");
            Rewards.Register<ChestRewardView>("chest");
            Rewards.Register<ConsumableRewardView>("consumable");
            Rewards.Register<PremiumRewardView>("premium");
            Rewards.Register<RestoreResourceReward>("restore_resource");
            Rewards.Register<SkinReward>("skin");
            Rewards.Register<ShipPartReward>("shippart");
            Rewards.Register<SparePartReward>("sparepart");
            Rewards.Register<BattleDamageReward>("battle_damage");
            Rewards.Register<ExperienceReward>("experience");
            Rewards.Register<ShipBuyRewardView>("ship");
            Rewards.Register<ShipRentReward>("ship_rent");

            Prices.Register<AndPrice>("and");
            Prices.Register<CounterPrice>("counter");
            Prices.Register<DefaultPrice>("default");
            Prices.Register<MoneyPrice>("money");
            Prices.Register<ChestPrice>("chest");
            Prices.Register<RealPrice>("real");

            Conditions.Register<AndCondition>("and");
            Conditions.Register<BoolCondition>("bool");
            Conditions.Register<DateCondition>("date");
            Conditions.Register<HandweelCondition>("handweel");
            Conditions.Register<HullCondition>("hull");
            Conditions.Register<Modulo>("modulo");
            Conditions.Register<NotShipCondition>("not_ship");
            Conditions.Register<PeriodCondition>("period");
            Conditions.Register<SailCondition>("sail");
            Conditions.Register<LevelCondition>("level");

            Counters.Register<AutoresetCounter>("autoreset");
            Counters.Register<DefaultCounter>("default");
            Counters.Register<MaxCounter>("max");
            Counters.Register<PeriodCounter>("period");
            Counters.Register<ResetCounter>("reset");
            Counters.Register<TimerCounter>("timer");

            Triggers.Register<AndTrigger>("and");
            Triggers.Register<DynamicTrigger>("dynamic");
            Triggers.Register<ReferenceTrigger>("reference");
            Triggers.Register<StaticTrigger>("static");

            Effects.Register<AndEffect>("and");
            Effects.Register<ShipEffect>("ship");
            Effects.Register<BattleRewardEffect>("battle_reward");

            // Only one message key is registered, so "top_award" is the only message type with a
            // class here.
            Messages.Register<TopAwardMessageView>("top_award");
        }

        public static T Deserialize<T>(string json)
        {
            // The JSON text null gives default(T), and a null argument makes JsonConvert throw
            // ArgumentNullException.
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static string Serialize(object value)
        {
            // Property names are written in camelCase, so ExchangeApplied becomes
            // "exchangeApplied"; names that already start lowercase, such as access_token, stay as
            // they are, and dictionary keys are written unchanged.
            return JsonConvert.SerializeObject(value, Settings);
        }
    }
}
