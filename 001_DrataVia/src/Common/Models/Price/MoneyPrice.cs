using System.Collections.Generic;
using Common.Models.Results;
using Common.Models.Data;

namespace Common.Models.Price
{
    /// <summary>
    /// A price in a named currency stored at money/{Kind}, checked by comparing that purse with
    /// Value and paid by subtracting Value inside a transaction.
    /// </summary>
    public class MoneyPrice : Price
    {
        public string Kind { get; set; }
        public int Value { get; set; }

        public MoneyPrice(){}
        
        public MoneyPrice(IDictionary<string, object> data)
            :base(data)
        {
            Kind = (string) data["kind"];
            // The entry must be a boxed int; a long or another numeric type throws
            // InvalidCastException when unboxed.
            Value = (int) data["value"];
        }
        
        public override bool Check(IPlayerData player, params object[] options)
        {
            // A missing purse reads as null, and null >= Value is false, so it is unaffordable.
            return player.Read<int?>($"money/{Kind}") >= Value;
        }

        public override ITransactionResult Pay(IPlayerData player, params object[] options)
        {
            var result = player.Transaction<int?>($"money/{Kind}", purse =>
            {
                // For a missing purse this test is false, but purse - Value is null too, so null
                // is returned either way.
                if (purse < Value)
                {
                    purse = null;
                    return purse;
                }

                purse = purse - Value;
                return purse;
            });
            
            if (result.Success)
            {
                return result;
            }

            // Any failed transaction is replaced by a new result that has only this message,
            // without the transaction's own data.
            var controlResult = new TransactionResult(false, "Not enough money");
            return controlResult;
        }
    }
}
