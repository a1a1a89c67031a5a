using Common.Models.Data;

namespace Common.Client.Data
{
    /// <summary>
    /// The game's static data: ships, shop, chests, awards, levels, read by slash paths.
    /// </summary>
    public class CommonData : DataDocument, ICommonData
    {
    }
}
