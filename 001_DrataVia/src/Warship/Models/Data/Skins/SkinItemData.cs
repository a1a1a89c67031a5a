/*
 * A sortable flag or skin item that is bought with its own Price and Reward. The static Buy pays
 * the given price first and returns the failed payment result as is. Only after a successful
 * payment does it award the reward. The same options go to both steps, and the two results are
 * joined with +.
 */
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Price;
using Common.Models.Reward;
using Common.Models.Results;

namespace Warship.Models.Data.Skins
{
	public class SkinItemData : ISortable
	{
		public int Sort { get; set; }
		public Price Price { get; set; }
		public Reward Reward { get; set; }

		public ITransactionResult Buy(IPlayerData player)
		{
			return Buy(player, Price, Reward);
		}

		public static ITransactionResult Buy(IPlayerData player, Price price, Reward reward, params object [] options)
		{
			var priceResult = (TransactionResult)price.Pay(player, options);
			if (!priceResult.Success)
			{
				return priceResult;
			}

			var rewardResult = (TransactionResult)reward.Award(player, options);

			return priceResult + rewardResult;
		}
	}
}
