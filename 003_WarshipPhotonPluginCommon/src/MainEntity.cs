/*
 * Stores the main gun's range limits, per-second damage and reload value, serialized by key. Copy
 * makes a memberwise duplicate, which is complete because every field is a value type.
 */
using MessagePack;

namespace Warship.PhotonPlugin.Common
{
    [MessagePackObject]
    public class MainEntity
    {
        /// <summary>
        /// 射程の上限
        /// </summary>
        [Key(0)]
        public int MaxRange { get; set; }
        /// <summary>
        /// 有効射程
        /// </summary>
        [Key(1)]
        public int EffectiveRange { get; set; }
        /// <summary>
        /// ダメージ値[/s]
        /// </summary>
        [Key(2)]
        public double Damage { get; set; }
        [Key(3)]
        public double Reload { get; set; }

        /// <summary>
        /// Ｍａｉｎ艦艇パラメータコピー
        /// </summary>
        public MainEntity Copy()
        {
            return (MainEntity)MemberwiseClone();
        }
    }
}
