namespace Warship.Runtime.Data.Ship
{
    /// <summary>
    /// Descriptor of firing sectors
    /// </summary>
    public class FiringSector
    {
        public FiringSector() { }

        /// <summary>
        /// Width of the sector
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Beginning angle
        /// </summary>
        public int StartAngle { get; set; }

        /// <summary>
        /// The ending angle
        /// </summary>
        public int EndAngle { get; set; }

        /// <summary>
        /// Cannon counts in current sector
        /// </summary>
        public int CannonCount { get; set; }

        /// <summary>
        /// No comment.
        /// </summary>
        public int ActivationTime { get; set; }
    }
}
