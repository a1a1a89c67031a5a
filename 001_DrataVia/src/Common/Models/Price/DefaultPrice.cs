using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Results;

namespace Common.Models.Price
{
    /// <summary>
    /// A price that is always affordable and whose payment succeeds without changing player data.
    /// The dictionary constructor reads only the "type" entry, through the base class.
    /// </summary>
    public class DefaultPrice: Price
    {
        public DefaultPrice(){}

        public DefaultPrice(IDictionary<string, object> data)
            : base(data) {}

        public override bool Check(IPlayerData player, params object[] options)
        {
            return true;
        }

        public override ITransactionResult Pay(IPlayerData player, params object[] options)
        {
            return new TransactionResult(true);
        }
    }
}
