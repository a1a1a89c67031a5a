using Common.Models.Condition;

namespace Common.Models.Factory
{
    /// <summary>
    /// A Factory that builds ICondition instances from registered type names.
    /// </summary>
    public class ConditionFactory: Factory<ICondition> { }
}
