/*
 * Battle world state: the consumable and cannonball settings, the players by id, and their map
 * positions. AddPlayer and RemovePlayer keep the players and positions in step, and AddPlayer
 * replaces an existing id in both.
 */
using System;
using System.Collections.Generic;
using Warship.PhotonPlugin.Client.Contracts;
using Warship.Runtime.Data;

namespace Warship.Runtime.Entity
{
    public class WorldEntity
    {
        public MapEntity Map { get; private set; }
        public CannonballTypes Cannonballs { get; private set; }
        public List<ConsumableResource> Consumables { get; private set; }

        private readonly Dictionary<int, PlayerEntity> _players;

        /// <summary>
        /// Milliseconds from Environment.TickCount with the sign bit cleared, so the value is never
        /// negative; ActorEntity's consumable cooldowns compare against it.
        /// </summary>
        public int Now => Environment.TickCount & int.MaxValue;

        public WorldEntity(List<ConsumableResource> consumables, CannonballTypes cannonballs)
        {
            Consumables = consumables;
            Cannonballs = cannonballs;
            Map = new MapEntity();
            _players = new Dictionary<int, PlayerEntity>();
        }

        public void AddPlayer(int playerId, PlayerEntity player, Position pos)
        {
            if (_players.ContainsKey(playerId))
            {
                _players[playerId] = player;
            }
            else
            {
                _players.Add(playerId, player);
            }

            Map.AddPlayer(playerId, pos);
        }

        public void RemovePlayer(int playerId)
        {
            _players.Remove(playerId);
            Map.RemovePlayer(playerId);
        }

        public PlayerEntity GetPlayer(int playerId)
        {
            if (!_players.ContainsKey(playerId))
            {
                return null;
            }
            return _players[playerId];
        }

        /// <summary>
        /// Unlike GetPlayer, an unknown id makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public ushort GetMaxSpeed(int playerId)
        {
            return _players[playerId].Ship.GetMaxSpeed(Now);
        }
    }
}
