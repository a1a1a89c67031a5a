using Common.Models.Counter;

namespace Common.Models.Factory
{
    /// <summary>
    /// A Factory that builds ICounter instances from registered type names.
    /// </summary>
    public class CounterFactory: Factory<ICounter> { }
}
