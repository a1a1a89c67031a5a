/*
 * A shop item is bought by checking its condition and whether its reward can be granted, then
 * charging the price and awarding. The static Buy holds the steps, so other item types with their
 * own price reuse it.
 */
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Price;
using Common.Models.Results;
using Common.Models.Reward;
using Warship.Models.Rewards;

namespace Warship.Models.Data.Market
{
    public class ShopItem
    {
        public Price Price { get; set; }
        public Condition Condition { get; set; }
        public Reward Reward { get; set; }

        public ITransactionResult Buy(IPlayerData player, params object[] options)
        {
            return Buy(player, Condition, Price, Reward, options);
        }        
        
        public static ITransactionResult Buy(IPlayerData player, Condition condition, Price price, Reward reward, params object[] options)
        {
            // A true first option grants the reward directly, skipping the condition, the reward
            // check and payment. Any other options are passed on to Pay.
            if (options != null && options.Length > 0 && options[0] != null && (bool)options[0] == true)
            {
                return (TransactionResult)(reward.Award(player));
            }

            // A null condition counts as met.
            if (condition != null && !condition.Check(player)) {
                return new TransactionResult(false, "Condition not met");                
            }            
            if (!reward.Can(player)) {
                return new TransactionResult(false, "You can't get reward");                
            }            

            // Payment comes only after both checks pass, so a failed condition or an unavailable
            // reward charges nothing. A failed payment returns its own result without awarding.
            var priceResult = (TransactionResult)(price.Pay(player, options));            

            if (!priceResult.Success) {
                return priceResult;
            }

            var rewards = (TransactionResult)(reward.Award(player));

            return priceResult + rewards;
        }
    }
}
