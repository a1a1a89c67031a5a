/*
 * A yes-or-no test made against a player's data.
 */
using Common.Models.Data;

namespace Common.Models.Condition
{
    public interface ICondition
    {
        bool Check(IPlayerData player);
    }
}
