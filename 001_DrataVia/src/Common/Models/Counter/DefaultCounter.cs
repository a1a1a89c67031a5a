using System;
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Counter
{
    /// <summary>
    /// A Counter subclass that declares no path, limits or default of its own.
    /// </summary>
    public class DefaultCounter : Counter
    {
        public override int GetValue(IPlayerData player)
        {
            throw new NotImplementedException();
        }

        public override ITransactionResult Change(IPlayerData player, int increment)
        {
            throw new NotImplementedException();
        }
    }
}
