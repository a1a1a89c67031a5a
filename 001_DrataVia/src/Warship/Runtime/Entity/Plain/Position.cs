/*
 * Mutable pair of short coordinates, used as a ship's location on the plane.
 */
namespace Warship.Runtime.Entity.Plain
{
    public class Position
    {
        public Position() { }

        public Position(short x, short y)
        {
            X = x;
            Y = y;
        }

        public short X { get; set; }
        public short Y { get; set; }
    }
}
