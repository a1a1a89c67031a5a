/*
 * Drives one battle on the client. Incoming byte payloads are routed through HandlerController to
 * the spawn, start and finish handlers. These handlers build player entities, place them in the
 * WorldEntity and pass each step to the dispatcher. Start must be called before the local player's
 * spawn arrives, because OnSpawn reads the stored player id and Player data to build the local
 * ActorEntity. Other players' spawns are held in two dictionaries keyed by player id and are only
 * added to the world when the start event comes. Finish appends a result record under
 * battleResults in the player data, and applies awards only when the local actor is on the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Client.Data;
using Common.Models.Data;
using Warship.Models.Data.Awards;
using Warship.Models.State;
using Warship.PhotonPlugin.Client.Contracts;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Client.Contracts.Events;
using Warship.PhotonPlugin.Client.Contracts.Events.Start;
using Warship.Runtime.Controllers;
using Warship.Runtime.Entity;
using Warship.Runtime.IO;

namespace Common.Client.Battle
{
    public class BattleController
    {
        private readonly HandlerController _handlers;
        private readonly WorldEntity _world;
        /// <summary>
        /// Ship entities of remote players, held between their spawn and the start event; a
        /// repeated spawn for the same id replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<int, PlayerEntity> _spawnedPlayers;
        /// <summary>
        /// Spawn position per remote player, kept under the same keys as _spawnedPlayers so OnStart
        /// can look each one up.
        /// </summary>
        private readonly Dictionary<int, Position> _spawnedPoints;

        public string BattleToken { get; private set; }
        public IClientEventDispatcher Dispatcher { get; private set; }
        public ActionController Actions { get; private set; }

        /// <summary>
        /// Stays -1 until Start sets the local id, so no spawn can take the local branch before
        /// then.
        /// </summary>
        private int _myPlayerId = -1;

        /// <summary>
        /// Set by Start and cleared by the first Finish call, so the result of a battle is stored
        /// at most once.
        /// </summary>
        private bool _gaming;
        private IPlayerData _playerData;
        private Player _player;

        public BattleController(string battleToken, WorldEntity world, IClientEventDispatcher dispatcher)
        {
            BattleToken = battleToken;

            _world = world;

            Dispatcher = dispatcher;

            Actions = new ActionController(_world, dispatcher);

            _handlers = new HandlerController(_world, Dispatcher);

            // Each registration binds a gameplay event type to one of the handlers below;
            // ExecuteEvent hands raw payloads to this same HandlerController.
            _handlers.Register<SpawnEvent>(GameplayEvent.Spawn, OnSpawn);
            _handlers.Register<StartEvent>(GameplayEvent.Start, OnStart);
            _handlers.Register<FinishEvent>(GameplayEvent.FinishEvent, OnFinish);

            _spawnedPlayers = new Dictionary<int, PlayerEntity>();
            _spawnedPoints = new Dictionary<int, Position>();
        }

        private void OnSpawn(SpawnEvent data)
        {
            var spawn = data;
            // Firing sectors are looked up in the backend ship table by ship id and overwrite what
            // came in the event, before any entity is built from the data.
            spawn.Data.FiringSectors = DrataVia.App.Backend.Ships[spawn.Data.Id].FiringSectors;
            PlayerEntity player;

            // The local player becomes an ActorEntity carrying the ammo, consumables and buffs of
            // the Player captured in Start, and goes into the world at once; other players wait
            // for OnStart.
            if (_myPlayerId == spawn.PlayerId)
            {
                player = new ActorEntity(spawn.Data, _player.Ammo, _player.Consumables, _player.Buffs);
                _world.AddPlayer(_myPlayerId, player, spawn.Position);
            }
            else
            {
                player = new PlayerEntity(spawn.Data);
                if (_spawnedPlayers.ContainsKey(spawn.PlayerId))
                {
                    _spawnedPlayers[spawn.PlayerId] = player;
                    _spawnedPoints[spawn.PlayerId] = spawn.Position;
                    
                }
                else
                {
                    _spawnedPlayers.Add(spawn.PlayerId, player);
                    _spawnedPoints.Add(spawn.PlayerId, spawn.Position);
                }
            }

            // Team and index are set after either branch, so both the local actor and a held
            // entity carry them before the dispatcher sees the spawn.
            player.Team = spawn.Team;
            player.Index = spawn.Index;
            Dispatcher.Spawn(spawn.PlayerId, player, spawn.Index, spawn.Position);
        }

        private void OnStart(StartEvent data)
        {
            StartEvent start = data;
            foreach (KeyValuePair<int, PlayerEntity> spawned in _spawnedPlayers)
            {
                int key = spawned.Key;
                PlayerEntity value = spawned.Value;
                // Each held entity is rebuilt by makePlayer, possibly as a bot, and its team is
                // copied over because makePlayer copies only ship and statistics. Example: with
                // Bots = {3}, held id 3 becomes a BotEntity and id 4 a PlayerEntity.
                PlayerEntity player = makePlayer(start.Bots, (byte) key, value);
                player.Team = spawned.Value.Team;
                _world.AddPlayer(key, player, _spawnedPoints[key]);
            }

            Dispatcher.Start(start.LeftTime, start.Bots);
        }

        private void OnFinish(FinishEvent data)
        {
            // Finish events are ignored unless a battle is running and the event names the local
            // player, so another player finishing does not end the local battle.
            if (!_gaming) return;
            if (data.PlayerId != _myPlayerId) return;

            var finish = data;
            // Finish runs before the dispatcher is told, so the result is already stored when
            // subscribers react.
            Finish(finish.Win);
            Dispatcher.Finish(finish.PlayerId, finish.Win);
        }

        /// <summary>
        /// Must be called before the local spawn arrives. The as-cast gives null for any
        /// IPlayerData that is not a PlayerData, and reading Player then throws.
        /// </summary>
        public void Start(int id, IPlayerData playerData)
        {
            _gaming = true;
            _myPlayerId = id;
            _playerData = playerData;
            _player = (playerData as PlayerData).Player;
        }

        public void Execute(byte eventCode, object content)
        {
            switch (eventCode)
            {
                // Only code 5 is handled, the same code EventDispatcher.SendEvent raises. Other
                // codes are dropped, and content that is not a byte array reaches ExecuteEvent as
                // null.
                case 5:
                    ExecuteEvent(content as byte[]);
                    break;
            }
        }

        public void ExecuteEvent(byte[] data)
        {
            _handlers.ExecuteEvent(data);
        }

        public void Finish(bool win = false)
        {
            if (!_gaming) return;
            _gaming = false;

            // With no local player on the map, a training-mode record with empty statistics is
            // stored and no awards are applied.
            if (_world.Map.GetPlayer(_myPlayerId) == null)
            {
                var store = new BattleStoreResult
                {
                    Ship = (_playerData as PlayerData).Player.CurrentShip,
                    Mode = BattleMode.Training,
                    Stats = new BattleStatistics(),
                    FinishTime = _playerData.Now
                };

                storeResult(store);
            }
            else
            {
                var actor = _world.GetPlayer(_myPlayerId) as ActorEntity;

                // The outcome is written into the actor's own statistics object, and that instance
                // is shared by the stored record and the awards.
                actor.Statistics.Win = win;
                var statistics = new BattleResult
                {
                    Statistics = actor.Statistics,
                    Ammo = actor.Ammo,
                    Buffs = actor.Buffs,
                    Consumables = actor.Consumables,
                    Ship = actor.Ship.Id,
                    Mode = DrataVia.App.Match.OverridedMode
                };

                var store = new BattleStoreResult
                {
                    Mode = statistics.Mode,
                    Ship = statistics.Ship,
                    Stats = statistics.Statistics,
                    FinishTime = _playerData.Now
                };

                // Awards are applied before the record is stored.
                BattleAwards.ApplyResult(_playerData, statistics);
                storeResult(store);
            }
        }

        private void storeResult(BattleStoreResult stored)
        {
            // The transaction gets the current list under battleResults (null when none exists
            // yet) and returns the list to keep, so each finish appends exactly one record.
            _playerData.Transaction<List<BattleStoreResult>>("battleResults",
                (results) =>
                {
                    if (results == null)
                    {
                        return new List<BattleStoreResult> {stored};
                    }

                    results.Add(stored);
                    return results;
                });
        }

        private PlayerEntity makePlayer(byte[] bots, byte id, PlayerEntity player)
        {
            PlayerEntity result;
            // Without a bots list every held player stays a plain PlayerEntity; in both cases the
            // statistics are carried over by reference.
            if (bots == null)
            {
                result = new PlayerEntity(player.Ship);
            }
            else
            {
                result = bots.Contains(id) ? new BotEntity(player.Ship) : new PlayerEntity(player.Ship);
            }

            result.Statistics = player.Statistics;
            return result;
        }
    }
}
