/*
 * A real-money shop entry with sort order, bonus and template. Buy hands its condition, its price
 * converted to Price, and its reward to ShopItem.Buy, so the same checks and the forced-award
 * option apply.
 */
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Price;
using Common.Models.Results;
using Common.Models.Reward;
using Warship.Models.Prices;

namespace Warship.Models.Data.Market
{
    public class PurchaseItem : ISortable
    {
        public int Sort {get; set;}
        public int Bonus {get; set;}
        public string Template {get; set;}
        public RealPrice Price {get; set;}
        public Condition Condition {get; set;}
        public Reward Reward {get; set;}

        public ITransactionResult Buy(IPlayerData player, params object[] options)
        {
            return ShopItem.Buy(player, Condition, (Price)Price, Reward, options);
        }        
    }
}
