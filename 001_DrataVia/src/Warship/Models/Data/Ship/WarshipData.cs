/*
 * Static definition of one warship. It covers a string InternalId and a numeric Id, category,
 * rank, nation, and the Premium, Enabled and Fake flags. It also holds display name and info,
 * reaction and mass values, a template and firing sectors, plus per-part data for the hull,
 * handweel, main guns, support guns and sail.
 */
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Data.Ship
{
    public class WarshipData
    {
        public string InternalId { get; set; }

        public int Id { get; set; }

        public ShipCategory Category { get; set; }

        public bool Premium { get; set; }

        public int Rank { get; set; }

        public bool Enabled { get; set; }

        public string Name { get; set; }

        public string Info { get; set; }


        public double SpeedReaction { get; set; }

        public double TurnReaction { get; set; }

        public double Mass { get; set; }

        public string Template { get; set; }

        public FiringSectors FiringSectors { get; set; }

        public HullData Hull { get; set; }

        public HandweelData Handweel { get; set; }

        public MainData Main { get; set; }

        public SupportData Support { get; set; }

        public SailData Sail { get; set; }

        public bool Fake { get; set; }


        public int NationId { get; set; }
    }
}
