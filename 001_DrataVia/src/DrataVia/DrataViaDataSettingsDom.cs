namespace DrataVia
{
    /// <remarks>
    /// Please make sure all the values of the enum matches the ids of the model
    /// </remarks>
    public enum SortedItemType 
    {
        /// <summary>
        /// For ship weapon model
        /// </summary>
        Weapon,

        /// <summary>
        /// For ship weapon model
        /// </summary>
        Hull,

        /// <summary>
        /// For sails model
        /// </summary>
        Sails,

        /// <summary>
        /// For mast model
        /// </summary>
        Mast,

        /// <summary>
        /// These values must match the model ids, as the note above requires.
        /// </summary>
        Shell,

        SailsSkins
    }

    [System.Serializable]
    public struct SortedShopItem
    {
        public int Price;
        public int Reward;
        public string Kind;
        public string KeyIndex;

        public SortedShopItem(int priceC, int rewardC, string kindC, string keyIndexC)
        {
            Price = priceC;
            Reward = rewardC;
            Kind = kindC;
            KeyIndex = keyIndexC;
        }
    }
}
