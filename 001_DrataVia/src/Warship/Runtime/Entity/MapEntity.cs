using System.Collections.Generic;
using Warship.PhotonPlugin.Client.Contracts;

namespace Warship.Runtime.Entity
{
    /// <summary>
    /// Stores the positions of players, keyed by player ID.
    /// </summary>
    public class MapEntity
    {
        readonly Dictionary<int, ShipPosition> _playersPosition;

        public MapEntity()
        {
            _playersPosition = new Dictionary<int, ShipPosition>();
        }
        
        public int PlayerCount => _playersPosition.Count;

        /// <summary>
        /// Adding an existing ID replaces its position.
        /// </summary>
        public void AddPlayer(int playerId, Position pos)
        {
            if (_playersPosition.ContainsKey(playerId))
            {
                _playersPosition[playerId] = new ShipPosition(pos.X, pos.Y);
            }
            else
            {
                _playersPosition.Add(playerId, new ShipPosition(pos.X, pos.Y));
            }
        }
        
        public Position GetPlayer(int playerId)
        {
            if (!_playersPosition.ContainsKey(playerId))
            {
                return null;
            }

            return _playersPosition[playerId].GetPosition();
        }

        public void RemovePlayer(int playerId)
        {
            if (_playersPosition.ContainsKey(playerId))
            {
                _playersPosition.Remove(playerId);
            }
        }
        
        /// <summary>
        /// Throws if the player is unknown, unlike the other lookups. The time is the update's own,
        /// so the speed is measured over the time since the last update.
        /// </summary>
        public void MovePlayer(int playerId, ushort maxSpeed, Position pos, ushort time)
        {
            _playersPosition[playerId].Move(pos, time, maxSpeed);
        }
    }
}
