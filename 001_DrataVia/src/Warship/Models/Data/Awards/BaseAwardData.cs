/*
 * Base for award offers that charge a Price and then grant a Reward. Take pays first and returns
 * the payment result unchanged when it fails, so nothing is awarded without payment.
 */
using Common.Models.Counter;
using Common.Models.Data;
using Common.Models.Price;
using Common.Models.Results;
using Common.Models.Reward;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Data.Awards
{
    public class BaseAwardData
    {
        public Price Price { get; set; }
        public Reward Reward { get; set; }

        public ITransactionResult Take(IPlayerData player)
        {            
            TransactionResult paid = (TransactionResult)(Price.Pay(player));

            if (!paid.Success)
                return paid;

            TransactionResult result = (TransactionResult)(Reward.Award(player));

            return paid + result;
        }
    }
}
