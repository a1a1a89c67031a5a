/*
 * Tracks a ship's position and accepts a move only while the implied speed stays within a limit.
 * Time is a ushort tick count starting from zero.
 */
using System;

namespace Warship.Runtime.Entity.Plain
{
    public class ShipPosition
    {
        private Position _position;

        private ushort _lastUpdateTime;

        public ShipPosition(short x, short y) : this(new Position(x, y)) { }

        public ShipPosition(Position startPos)
        {
            _position = startPos;
            _lastUpdateTime = 0;
        }

        public Position GetPosition()
        {
            return _position;
        }
        
        public bool Move(Position newPosition, ushort currentTime, ushort maxSpeed)
        {
            // The time is stored before the speed check, so a rejected move still restarts the
            // interval.
            var diffTime = currentTime - _lastUpdateTime;
            _lastUpdateTime = currentTime;
            var length = Math.Sqrt(Math.Pow(newPosition.X - _position.X, 2) + Math.Pow(newPosition.Y - _position.Y, 2));
            // Speed is distance over elapsed ticks, e.g. a move of 3 by 4 units after 2 ticks
            // gives 5 / 2 = 2.5.
            var speed = length / diffTime;
            if (speed > maxSpeed)
                return false;

            _position = newPosition;
            return true;
        }
    }
}
