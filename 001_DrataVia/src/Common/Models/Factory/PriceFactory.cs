using Common.Models.Price;

namespace Common.Models.Factory
{
    /// <summary>
    /// A Factory that builds IPrice instances from registered type names.
    /// </summary>
    public class PriceFactory : Factory<IPrice> { }
}
