using Common.Models.Data;
using Common.Models.Results;
using DrataVia;
using Warship.Models.State.ShipState;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Rewards
{
	public class ShipBuyReward : Common.Models.Reward.Reward
	{
		public int Model { get; set; }

		/// <summary>
		/// Only available when the ship is absent or its Battles count is not negative.
		/// </summary>
		public override bool Can(IPlayerData player)
		{
			var state = player.Read<StateShip>($"ships/{Model}");
			return state == null || state.Battles >= 0;
		}

		public override ITransactionResult Award(IPlayerData player, params object [] options)
		{
			var defaultShip = App.Backend.StateShipData;
			var result = player.Transaction<StateShip>($"ships/{Model}", state =>
			{
				// Returning null from the transaction callback makes it fail, which selects the
				// "already purchased" message below.
				if (state == null || state.Battles >= 0)
				{
					// A missing ship gets the backend default ship state; a rented one keeps its parts
					// and skins and is owned from now on.
					if (state != null)
					{
						state.Battles = (int)ShipState.Enable;
						return state;
					}
					return defaultShip;
				}

				return null;
			});
			return new TransactionResult(result.Success, result.Result, result.Success ? "Ship purchased" : "Ship already purchased");
		}
	}
}
