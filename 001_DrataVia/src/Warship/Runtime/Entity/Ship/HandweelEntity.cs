/*
 * Holds the ship's turn time, and Copy returns a member-wise clone so each ship copy gets its own
 * instance.
 */
using Warship.Runtime.Data.Ship;

namespace Warship.Runtime.Entity.Ship
{
    /// <summary>
    /// Ship turn config
    /// </summary>
    public class HandweelEntity
    {
        #region Props

        public HandweelEntity() { }

        public int TurnTime { get; set; }

        #endregion

        public HandweelEntity Copy()
        {
            return (HandweelEntity)MemberwiseClone();
        }
    }
}
