/*
 * A price made of several prices: it is affordable when all of them are, and paying pays each in
 * list order, merging their result data with +. Options are not passed on to the inner prices.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Models.Data;
using Common.Models.Results;
using UnityEngine;

namespace Common.Models.Price
{
    public class AndPrice : Price
    {
        public List<Price> Prices { get; set; }

        public override bool Check(IPlayerData player, params object[] options)
        {
            return Prices.All(price => price.Check(player));
        }

        public override ITransactionResult Pay(IPlayerData player, params object[] options)
        {
            TransactionResult result = null;

            foreach (var price in this.Prices)
            {
                var payResult = price.Pay(player);
                if (payResult.Success)
                {
                    // + returns the right side when the left is null, so the first success becomes
                    // the running result.
                    result += (TransactionResult) payResult;
                }
                else
                {
                    // The first failure stops the loop and returns its result data; prices already
                    // paid are not reverted here.
                    return new TransactionResult(false, payResult.Result, "Transaction failed");
                }
            }

            return new TransactionResult(true, result.Result, "Pay completed");
        }
    }
}
