/*
 * A ResourceData whose Change never writes player data and always reports a failed transaction.
 */
using System;
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.CommonResources
{
    public class RecoveryResource: ResourceData
    {
        public override int GetValue(IPlayerData player)
        {
            throw new NotImplementedException();
        }

        public override ITransactionResult Change(IPlayerData player, int count)
        {
            // The result has success false, an empty message and no result data.
            return new TransactionResult(false);
        }
    }
}
