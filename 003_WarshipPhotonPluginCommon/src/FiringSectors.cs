/*
 * Describes a ship's four firing arcs, each with a width, an angle range, a cannon count and an
 * activation time. MessagePack serializes the arcs by key order.
 */
using MessagePack;

namespace Warship.PhotonPlugin.Common
{
    [MessagePackObject]
    public class FiringSectors
    {
        [Key(0)]
        public FiringSector Front { get; set; }
        [Key(1)]
        public FiringSector Back { get; set; }
        [Key(2)]
        public FiringSector Left { get; set; }
        [Key(3)]
        public FiringSector Right { get; set; }
        public int GetTotalCannons()
        {
            // Reads all four sectors, so each must be assigned first, because nothing here creates
            // them.
            return this.Front.CannonCount + this.Back.CannonCount + this.Left.CannonCount + this.Right.CannonCount;
        }
    }

    [MessagePackObject]
    public class FiringSector
    {
        [Key(0)]
        public int Width { get; set; }
        [Key(1)]
        public int StartAngle { get; set; }
        [Key(2)]
        public int EndAngle { get; set; }
        [Key(3)]
        public int CannonCount { get; set; }
        [Key(4)]
        public int ActivationTime { get; set; }
    }
}
