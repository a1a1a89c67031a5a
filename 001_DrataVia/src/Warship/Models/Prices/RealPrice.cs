using Common.Models.Data;
using Common.Models.Results;

namespace Warship.Models.Prices
{
	public class RealPrice : Common.Models.Price.Price
	{
		public string Product { get; set; }
		public ProductType ProductType { get; set; }

		/// <summary>
		/// Always passes; the check is not made here.
		/// </summary>
		public override bool Check(IPlayerData player, params object [] options)
		{
			return true;
		}

		/// <summary>
		/// The money is paid in the store, so nothing is taken here.
		/// </summary>
		public override ITransactionResult Pay(IPlayerData player, params object [] options)
		{
			return new TransactionResult(true);
		}
	}
}
