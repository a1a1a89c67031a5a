/*
 * Implements INetworkRateController and holds the ITickable passed to its constructor.
 */
namespace DrataVia
{
    public class NetworkRateController : INetworkRateController
    {
        private readonly ITickable _tickable;

        public NetworkRateController(ITickable tickable)
        {
            _tickable = tickable;
        }
    }
}
