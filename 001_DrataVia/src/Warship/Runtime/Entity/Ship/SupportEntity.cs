/*
 * Support gun stats with a member-wise Copy, which lets ShipEntity give each copied ship its own
 * instance. It has the same members and interface as MainEntity.
 */
using Warship.Runtime.Data.Ship;

namespace Warship.Runtime.Entity.Ship
{
    /// <summary>
    /// Information about support guns
    /// </summary>
    public class SupportEntity : ICannonEntity
    {
        #region Props

        public SupportEntity() { }

        public int MaxRange { get; set; }

        public int EffectiveRange { get; set; }

        public double Damage { get; set; }

        public double Reload { get; set; }

        #endregion

        public SupportEntity Copy()
        {
            return (SupportEntity)MemberwiseClone();
        }
    }
}
