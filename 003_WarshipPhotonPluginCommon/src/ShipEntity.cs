/*
 * Bundles one ship's parameters: hull, steering, main and secondary guns, sail, rank and firing
 * sectors, serialized by key. The copy constructor duplicates each part, so damage to the copy
 * leaves the sample unchanged. FiringSectors is the exception and stays shared. GetMaxSpeed turns
 * the sail's current damage into a speed.
 */
using MessagePack;

namespace Warship.PhotonPlugin.Common
{
    [MessagePackObject]
    public class ShipEntity
    {
        /// <summary>
        /// 艦艇のＩＤ
        /// </summary>
        [Key(0)]
        public int Id { get; set; }
        /// <summary>
        /// 艦艇のカテゴリ
        /// </summary>
        [Key(1)]
        public ShipCategory Category { get; set; }
        /// <summary>
        /// 艦艇の船体性能
        /// </summary>
        [Key(2)]
        public HullEntity Hull { get; set; }
        /// <summary>
        /// 艦艇の操舵性能
        /// </summary>
        [Key(3)]
        public HandweelEntity Handweel { get; set; }
        /// <summary>
        /// 艦艇の主砲
        /// </summary>
        [Key(4)]
        public MainEntity Main { get; set; }
        /// <summary>
        /// 艦艇の副砲
        /// </summary>
        [Key(5)]
        public SupportEntity Support { get; set; }
        [Key(6)]
        public SailEntity Sail { get; set; }
        [Key(7)]
        public int Rank { get; set; }
        [Key(8)]
        public FiringSectors FiringSectors { get; set; }

        /// <summary>
        /// 艦艇パラメータ初期化
        /// </summary>
        public ShipEntity()
        {
            // Every part except FiringSectors starts as a new object, so FiringSectors stays null
            // until it is assigned.
            Hull = new HullEntity();
            Handweel = new HandweelEntity();
            Main = new MainEntity();
            Support = new SupportEntity();
            Sail = new SailEntity();
        }

        /// <summary>
        /// 艦艇パラメータ初期化
        /// </summary>
        /// <param name="sample">艦艇パラメータ</param>
        public ShipEntity(ShipEntity sample)
        {
            Id = sample.Id;
            Category = sample.Category;
            Hull = sample.Hull.Copy();
            Handweel = sample.Handweel.Copy();
            Main = sample.Main.Copy();
            Support = sample.Support.Copy();
            Sail = sample.Sail.Copy();
            // Assigned by reference, so the copy and the sample share one FiringSectors object.
            FiringSectors = sample.FiringSectors;
        }

        public ushort GetMaxSpeed(int now)
        {
            // The cast to ushort drops the fraction, so 11.7 becomes 11. The read also advances
            // sail healing.
            return (ushort)Sail.GetSpeed(now);
        }

    }
}
