/*
 * Ship part mounting. InstallPart and BuyPremiumPart both work on the MountState at
 * ships/{shipId}/{partName}. A premium part must first be bought, which adds it to Available. Only
 * parts listed in Available can then be installed.
 */
using System;
using System.Linq;
using Common.Models.Condition;
using Common.Models.Data;
using Common.Models.Price;
using Common.Models.Results;
using Warship.Models.Data.Ship;
using Warship.Models.State.ShipState;
using Warship.Models.Wrapper;

namespace Warship.Models.Handlers
{
	class ShipPartHandlers
	{
		/// <summary>
		/// Fails when the mount state is missing or the part is not in Available. Otherwise it
		/// writes the part name to the installed field.
		/// </summary>
		public static ITransactionResult InstallPart(IPlayerData player, int shipId, string partName, string activatingPartName)
		{
			var path = $"ships/{shipId}/{partName}";
			var state = player.Read<MountState>(path);
			if (state == null)
			{
				return new TransactionResult(false, $"No part state {partName} on ship {shipId}");
			}

			if (!state.Available.Contains(activatingPartName))
			{
				return new TransactionResult(false, "Not purchased");
			}

			return player.Update($"{path}/installed", activatingPartName);
		}

		public static ITransactionResult BuyPremiumPart(IPlayerData player, int shipId, string partName, string premiumPartName)
		{
			var path = $"ships/{shipId}/{partName}";
			var state = player.Read<MountState>(path);

			// A part already in Available is rejected before any payment.
			if (state.Available.Contains(premiumPartName))
			{
				return new TransactionResult(false, "Already purchased");
			}

			// The price is read from static data under the premium part's own path and paid before
			// the state changes.
			var priceResult = (TransactionResult)player.StaticData.Read<Price>($"ships/{shipId}/{partName}/{premiumPartName}/price").Pay(player);

			if (!priceResult.Success)
			{
				return new TransactionResult(false, "No money");
			}

			// The in-memory list changes first and is then written back as the available field.
			// The returned result joins the payment and the write.
			state.Buy(premiumPartName);
			var stateResult = (TransactionResult)player.Update($"{path}/available", state.Available);

			return priceResult + stateResult;
		}
	}
}
