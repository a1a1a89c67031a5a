// Stands in for the game's REST server: a player's shipyard, where woods and ships' spare parts are paid for,
// wait in a queue, are built in production slots over their delay time and are collected; enough parts of a
// ship give the ship.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Client.Data;
using Common.Models.Price;
using Common.Models.Reward;
using Newtonsoft.Json;
using Warship.Models.State.ShipState;
using Warship.Rest.Contracts.Responses.Queue;
using Warship.Rest.Contracts.Responses.Shipyards;
using Warship.Rest.Contracts.Responses.SparePartPrices;

namespace GameServer
{
    /// <summary>
    /// Answers api/Queue/...: sync, migrate, buySlot, rentSlot, {configId}/enqueue, {operationId}/dequeue,
    /// {operationId}/skipByGold, {operationId}/skipByAdv, {shipId}/buySparePart. Its state is kept with the account.
    /// </summary>
    public class ShipyardQueue
    {
        private readonly PlayerData _player;
        [JsonProperty] private readonly List<OperationState> _operations = new List<OperationState>();
        [JsonProperty] private readonly Dictionary<Guid, DateTime> _ready = new Dictionary<Guid, DateTime>();
        [JsonProperty] private readonly Dictionary<Guid, int> _progress = new Dictionary<Guid, int>();
        [JsonProperty] private int _woods;
        [JsonProperty] private int _experience;
        [JsonProperty] private int _boughtSlots;
        [JsonProperty] private int _processLimit = 1;
        private int? _shipBought;

        public ShipyardQueue(PlayerData player)
        {
            _player = player;
        }

        public object Answer(ShipyardResponse config, CommonData data, string[] call)
        {
            _shipBought = null;
            var id = call[0];
            switch (call.Last())
            {
                case "buySlot":
                    Pay(config.BuySlotConfig.Price);
                    _boughtSlots++;
                    break;
                case "rentSlot":
                    Pay(config.RentSlotConfig.Price);
                    _processLimit++;
                    break;
                case "enqueue":
                    Enqueue(config, Guid.Parse(id));
                    break;
                case "dequeue":
                    Dequeue(config, data, Guid.Parse(id));
                    break;
                case "skipByGold":
                    Pay(new ShipyardPriceResponse { Type = ShipyardPriceTypeResponse.Gold, Value = config.SkipConfig.GoldForBuySkip });
                    Skip(Guid.Parse(id), config.SkipConfig.SkipTimeByGold);
                    break;
                case "skipByAdv":
                    Skip(Guid.Parse(id), config.SkipConfig.SkipTimeByAdv);
                    break;
                case "buySparePart":
                    return BuySparePart(config, data, int.Parse(id));
            }

            return State(config);
        }

        private void Pay(ShipyardPriceResponse price)
        {
            if (!new MoneyPrice { Kind = price.Type.ToString().ToLower(), Value = price.Value }.Pay(_player).Success)
            {
                throw new InvalidOperationException("Not enough money");
            }
        }

        private int Level(ShipyardResponse config)
        {
            return config.Levels.Where(level => level.Experience <= _experience).Max(level => level.Level);
        }

        private int WaitLimit(ShipyardResponse config)
        {
            var level = Level(config);
            return config.Levels.Single(known => known.Level == level).WaitQueueSize + _boughtSlots;
        }

        private void Enqueue(ShipyardResponse config, Guid configId)
        {
            var wood = config.Woods.Single(known => known.Id == configId);
            if (_operations.Count(op => op.State == QueueOperationState.Paid) >= WaitLimit(config))
            {
                throw new InvalidOperationException("The queue is full");
            }

            Pay(wood.StartPrice);
            _operations.Add(new OperationState { OperationId = Guid.NewGuid(), ConfigId = configId, State = QueueOperationState.Paid });
        }

        private void Dequeue(ShipyardResponse config, CommonData data, Guid operationId)
        {
            Advance(config);
            var op = _operations.Single(known => known.OperationId == operationId && known.State == QueueOperationState.Complete);
            _operations.Remove(op);
            _experience++;
            var wood = config.Woods.Single(known => known.Id == op.ConfigId);
            if (!(wood is SparePartResponse))
            {
                _woods++;
            }

            foreach (var reward in wood.Rewards)
            {
                if (reward.Type == ShipyardPriceTypeResponse.SparePart)
                {
                    AddParts(data, wood, reward.Value);
                }
                else
                {
                    new MoneyReward { Kind = reward.Type.ToString().ToLower(), Value = reward.Value }.Award(_player);
                }
            }
        }

        /// <summary>
        /// Parts of a ship go to its progress; a full progress gives the ship (the static data's ship_state).
        /// </summary>
        private void AddParts(CommonData data, WoodResponse wood, int parts)
        {
            _progress.TryGetValue(wood.Id, out var gathered);
            _progress[wood.Id] = gathered + parts;
            var part = wood as SparePartResponse;
            if (part == null || _progress[wood.Id] < part.TotalPrice.Value)
            {
                return;
            }

            _progress[wood.Id] -= part.TotalPrice.Value;
            _shipBought = part.ShipId;
            _player.Transaction<StateShip>($"ships/{part.ShipId}", state => state ?? data.Read<StateShip>("ship_state"));
        }

        private void Skip(Guid operationId, TimeSpan? time)
        {
            _ready[operationId] = time.HasValue ? _ready[operationId] - time.Value : DateTime.UtcNow;
        }

        /// <summary>
        /// Built operations are complete; waiting ones move into the free production slots.
        /// </summary>
        private void Advance(ShipyardResponse config)
        {
            foreach (var op in _operations.Where(op => op.State == QueueOperationState.Processing && _ready[op.OperationId] <= DateTime.UtcNow))
            {
                op.State = QueueOperationState.Complete;
            }

            foreach (var op in _operations.Where(op => op.State == QueueOperationState.Paid).ToList())
            {
                if (_operations.Count(known => known.State == QueueOperationState.Processing || known.State == QueueOperationState.Complete) >= _processLimit)
                {
                    break;
                }

                op.State = QueueOperationState.Processing;
                _ready[op.OperationId] = DateTime.UtcNow + config.Woods.Single(known => known.Id == op.ConfigId).DelayTime;
            }
        }

        private QueueResponse State(ShipyardResponse config)
        {
            Advance(config);
            foreach (var op in _operations)
            {
                op.Estimated = op.State == QueueOperationState.Processing ? _ready[op.OperationId] - DateTime.UtcNow
                    : op.State == QueueOperationState.Paid ? config.Woods.Single(known => known.Id == op.ConfigId).DelayTime : TimeSpan.Zero;
            }

            return new QueueResponse
            {
                Operations = _operations,
                Progress = _progress,
                Gold = _player.Read<int>("money/gold"),
                Silver = _player.Read<int>("money/silver"),
                Points = _player.Read<int>("money/point"),
                Woods = _woods,
                Experience = _experience,
                Level = Level(config),
                ProcessQueueSize = _operations.Count(op => op.State == QueueOperationState.Processing || op.State == QueueOperationState.Complete),
                ProcessQueueLimit = _processLimit,
                WaitQueueSize = _operations.Count(op => op.State == QueueOperationState.Paid),
                WaitQueueLimit = WaitLimit(config),
                ShipPurchased = _shipBought.HasValue,
                ShipId = _shipBought
            };
        }

        /// <summary>
        /// Gold buys the share of the ship's parts its price list says.
        /// </summary>
        private BuySparePartResponse BuySparePart(ShipyardResponse config, CommonData data, int shipId)
        {
            var price = data.Read<List<SparePartPriceResponse>>("spare_part_prices").Single(known => known.ShipId == shipId);
            var part = config.Woods.OfType<SparePartResponse>().Single(known => known.ShipId == shipId);
            Pay(new ShipyardPriceResponse { Type = ShipyardPriceTypeResponse.Gold, Value = price.SizeByGold.Key });
            AddParts(data, part, (int)Math.Ceiling(part.TotalPrice.Value * price.SizeByGold.Value));
            return new BuySparePartResponse { Gold = _player.Read<int>("money/gold"), Progress = _progress, ShipPurchased = _shipBought.HasValue, ShipId = _shipBought };
        }
    }
}
