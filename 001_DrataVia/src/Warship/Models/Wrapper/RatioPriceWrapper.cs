/*
 * Wraps a money price so that the amount charged is divided by a ratio supplied at call time.
 * Check and Pay compute the same charge, rounded up and never below zero, against the purse at
 * "money/{Kind}".
 */
using System;
using System.Linq;

using Common.Models.Price;
using Common.Models.Data;
using Common.Models.Results;

using Warship.Runtime;
using Warship.Runtime.State.Resources;

namespace Warship.Models.Wrapper
{
    public class RatioPriceWrapper : IPrice
    {
        public MoneyPrice _price;

        public RatioPriceWrapper(Price price)
        {
            _price = price as MoneyPrice;
            if (_price == null)
            {
                throw new Exception("Time price must be Money");
            }
        }
        public bool Check(IPlayerData player, params object[] options)
        {
            // options[0] must be a boxed double, since a boxed int throws on unboxing. Example:
            // price 100 with ratio 3 gives 33.3, which is charged as 34.
            double ratio = (double)options[0];
            int actualPrice = (int)Math.Ceiling(_price.Value / ratio);
            actualPrice = Math.Max(0, actualPrice);
            // A missing balance reads as null, and null >= price is false.
            return player.Read<int?>(string.Format("money/{0}", _price.Kind)) >= actualPrice;
        }
        public ITransactionResult Pay(IPlayerData player, params object[] options)
        {
            double ratio = (double)options[0];
            int actualPrice = (int)Math.Ceiling(_price.Value / ratio);
            actualPrice = Math.Max(0, actualPrice);

            return player.Transaction<int?>(string.Format("money/{0}", _price.Kind), (purse) =>
            {
                if (purse < actualPrice) return null;
                purse -= actualPrice;
                return purse;
            });
        }
    }
}
