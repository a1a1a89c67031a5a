using System;
using MessagePack;

namespace Warship.PhotonPlugin.Client.Contracts
{
    [MessagePackObject]
    public class Position
    {
        public Position() { }

        public Position(short x, short y)
        {
            X = x;
            Y = y;
        }

        [Key(0)]
        public short X { get; set; }

        [Key(1)]
        public short Y { get; set; }
    }

    public class ShipPosition
    {
        private Position _position;

        private ushort _lastUpdateTime;

        public ShipPosition(short x, short y) : this(new Position(x, y)) { }

        public ShipPosition(Position startPos)
        {
            this._position = startPos;
            this._lastUpdateTime = 0;
        }

        public Position GetPosition() => this._position;

        /// <summary>
        /// Rejects an update older than the last one (the ushort ticks wrap around), and the move
        /// when the straight-line distance over the elapsed ticks exceeds maxSpeed; on that
        /// rejection the stored position stays but the time still advances.
        /// </summary>
        public bool Move(Position newPosition, ushort currentTime, ushort maxSpeed)
        {
            int delta = (short)(currentTime - _lastUpdateTime);

            if (delta < 0)
            {
                return false;
            }

            _lastUpdateTime = currentTime;

            var currentDistance =
                Math.Sqrt(
                            Math.Pow(newPosition.X - _position.X, 2) + 
                            Math.Pow(newPosition.Y - _position.Y, 2)
                        );

            // Distance 5 over a delta of 2 gives velocity 2.5, which passes only when maxSpeed is
            // at least 3, since maxSpeed is a whole number.
            var velocity = currentDistance / delta;

            if(velocity > maxSpeed)
            {
                return false;
            }

            _position = newPosition;

            return true;
        }
    }
}
