/*
 * Runtime state of one ship, assembled from its part entities. The default constructor creates
 * empty parts but leaves FiringSectors unset. The copy constructor clones each part with Copy, so
 * damage and healing on the new ship stay separate, while FiringSectors is shared by reference.
 */
using Warship.Runtime.Data.Ship;

namespace Warship.Runtime.Entity.Ship
{
    /// <summary>
    /// Current state of the ship
    /// </summary>
    public class ShipEntity
    {
        public ShipEntity()
        {
            Hull = new HullEntity();
            Handweel = new HandweelEntity();
            Main = new MainEntity();
            Support = new SupportEntity();
            Sail = new SailEntity();
        }

        public ShipEntity(ShipEntity sample)
        {
            Id = sample.Id;
            Category = sample.Category;

            Hull = sample.Hull.Copy();
            Handweel = sample.Handweel.Copy();
            Main = sample.Main.Copy();
            Support = sample.Support.Copy();
            Sail = sample.Sail.Copy();
            FiringSectors = sample.FiringSectors;
        }

        #region Props

        public int Id { get; set; }

        public Warship.PhotonPlugin.Common.ShipCategory Category { get; set; }

        public HullEntity Hull { get; set; }

        public HandweelEntity Handweel { get; set; }

        public MainEntity Main { get; set; }

        public SupportEntity Support { get; set; }

        public SailEntity Sail { get; set; }

        public FiringSectors FiringSectors { get; set; }

        #endregion

        public ushort GetMaxSpeed(int now)
        {
            // The double speed is truncated by the ushort cast, e.g. 11.7 becomes 11.
            return (ushort)Sail.GetSpeed(now);
        }

        public double GetLeftBroadDamage()
        {
            // Only the left sector's cannons count toward this value.
            return FiringSectors.Left.CannonCount * Main.Damage;
        }
    }
}
