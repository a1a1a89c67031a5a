/*
 * Main cannon stats with a member-wise Copy, so ShipEntity copies do not share them. ShipEntity
 * multiplies Damage by the left sector's cannon count.
 */
using Warship.Runtime.Data.Ship;

namespace Warship.Runtime.Entity.Ship
{
    /// <summary>
    /// Ship's cannon entity
    /// </summary>
    public class MainEntity : ICannonEntity
    {
        #region Props

        public MainEntity() { }

        public int MaxRange { get; set; }

        public int EffectiveRange { get; set; }

        public double Damage { get; set; }

        public double Reload { get; set; }
        #endregion

        public MainEntity Copy()
        {
            return (MainEntity)MemberwiseClone();
        }
    }
}
