using Common.Models.Reward;

namespace Common.Models.Factory
{
    /// <summary>
    /// A Factory that builds IReward instances from registered type names.
    /// </summary>
    public class RewardFactory: Factory<IReward> {}
}
