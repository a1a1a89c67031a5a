/*
 * Defines chests that are bought and opened in one step through Open. Open charges the price, then
 * grants the reward and any bonus, passing the options through to each call. The instance Open
 * uses the chest's own price, reward and bonus.
 */
using Common.Models.Data;
using Common.Models.Price;
using Common.Models.Results;
using Common.Models.Reward;

namespace Warship.Models.Data.Chest
{
    public class ChestData
    {
        public string Name { get; set; }
        public Price Price { get; set; }
        public Reward Reward { get; set; }
        public Reward Bonus { get; set; }
        
        public ITransactionResult Open(IPlayerData player, bool force = false, params object[] options)
        {
            return Open(player, Price, Reward, Bonus, force, options);
        }

        public static ITransactionResult Open(IPlayerData player, Price price, Reward reward, Reward bonus, bool force = false, params object[] options)
        {
            TransactionResult result = (TransactionResult)(price.Pay(player, options));
            // Force treats the payment as successful even when it failed, so the reward and bonus
            // are still granted. The returned result still begins with the payment's result.
            if (force)
                result.Success = true;

            if (!result.Success)
            {
                return result;
            }

            result += (TransactionResult)(reward.Award(player, options));
            if (bonus != null)
                result += (TransactionResult)(bonus.Award(player, options));
            return result;
        }
    }
}
