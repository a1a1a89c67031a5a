/*
 * A price paid in chests of kind Kind. Check only compares the count. Pay deducts it atomically
 * through a transaction, and on success it increments the per-kind purchase counter under
 * statistics/chests.
 */
using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Results;
using Common.Models.Price;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Prices
{
	public class ChestPrice : Common.Models.Price.Price
	{
		public string Kind { get; set; }
		public int Value { get; set; }

		public ChestPrice()
		{
		}

		/// <summary>
		/// Reads Kind and Value from the "kind" and "value" keys.
		/// </summary>
		public ChestPrice(IDictionary<string, object> data)
			: base(data)
		{
			Kind = (string)data["kind"];
			Value = (int)data["value"];
		}

		public override bool Check(IPlayerData player, params object[] options)
		{
			// A missing chest count is null, and the null comparison fails.
			var purse = player.Read<int?>($"chests/{Kind}");
			return purse >= Value;
		}

		public override ITransactionResult Pay(IPlayerData player, params object[] options)
		{
			var result = (TransactionResult)player.Transaction($"chests/{Kind}", (int? purse) =>
			{
				// Returning null leaves the count unchanged and makes the transaction fail. A null
				// purse also gives null, so missing chests fail too. For example, 5 chests at
				// Value 3 leave 2.
				if (purse < Value)
				{
					return null;
				}

				return purse - Value;
			});
			if (result.Success)
			{
				var statistics = UpdateStatistics(player, Kind);
				return result + statistics;
			}

			// Every failed deduction reports "Not enough money", whatever the cause.
			return new TransactionResult(false, "Not enough money");
		}

		private static ITransactionResult UpdateStatistics(IPlayerData player, string chestKind)
		{
			// Creates the dictionary and the key on first use, then adds one. The first purchase
			// of a kind therefore records 1.
			var result = player.Transaction("statistics/chests", (Dictionary<string, int> chests) =>
			{
				if (chests == null)
				{
					chests = new Dictionary<string, int>();
				}

				if (!chests.ContainsKey(chestKind))
				{
					chests.Add(chestKind, 0);
				}

				chests[chestKind]++;

				return chests;
			});
			return result;
		}
	}
}
