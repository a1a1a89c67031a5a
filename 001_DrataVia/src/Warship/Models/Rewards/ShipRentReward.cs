/*
 * Grants Battles rental battles for ship Model through one transaction on the ship state. The
 * message in the result says whether the lease happened.
 */
using Common.Models.Data;
using Common.Models.Results;
using DrataVia;
using Warship.Models.State.ShipState;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Rewards
{
	public class ShipRentReward : Common.Models.Reward.Reward
	{
		public int Battles { get; set; }

		public int Model { get; set; }

		public override ITransactionResult Award(IPlayerData player, params object [] options)
		{
			var defaultShip = App.Backend.StateShipData;
			var result = player.Transaction<StateShip>($"ships/{Model}", state =>
			{
				// A ship with no state receives the backend default ship state as it is, without
				// Battles being added.
				if (state == null)
				{
					return defaultShip;
				}

				// An owned ship, whose Battles equals ShipState.Enable, returns null, so nothing
				// changes and the result fails. Any other value is increased by Battles.
				if (state.Battles != (int)ShipState.Enable)
				{
					state.Battles += Battles;
					return state;
				}

				return null;
			});
			return new TransactionResult(result.Success, result.Result, result.Success ? "Ship leased" : "You already got it ship");
		}
	}
}
