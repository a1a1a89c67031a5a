/*
 * Abstract base for counters that are read and changed against player data, with a Type name.
 */
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Counter
{
    public abstract class Counter : ICounter
    {
        public string Type { get; set; }
        public abstract int GetValue(IPlayerData player);
        public abstract ITransactionResult Change(IPlayerData player, int increment);
    }
}
