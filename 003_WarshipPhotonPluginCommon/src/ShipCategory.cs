namespace Warship.PhotonPlugin.Common
{
    /// <summary>
    /// 艦艇分類列挙型
    /// </summary>
    public enum ShipCategory : int
    {
        /// <summary>
        /// 軽量級艦艇&潜水艦
        /// </summary>
        Light,
        /// <summary>
        /// 中量級艦艇
        /// </summary>
        Medium,
        /// <summary>
        /// 重量級艦艇
        /// </summary>
        Heavy,
        /// <summary>
        /// 入門艦艇
        /// </summary>
        Tutorial
    }
}
