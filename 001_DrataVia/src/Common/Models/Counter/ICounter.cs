/*
 * A per-player integer that is read and changed by increments.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Counter
{
    public interface ICounter
    {
        int GetValue(IPlayerData player);
        ITransactionResult Change(IPlayerData player, int increment);
    }
}
