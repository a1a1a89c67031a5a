/*
 * Passes when ship Model has no stored state, or when its Battles field differs from
 * ShipState.Enable, the marker ShipDummy treats as bought.
 */
using Common.Models.Condition;
using Common.Models.Data;
using Warship.Models.State.ShipState;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Conditions
{
	public class NotShipCondition : Condition
	{
		public int Model { get; set; }

		public override bool Check(IPlayerData player)
		{
			var ship = player.Read<StateShip>($"ships/{Model}");
			if (ship == null)
			{
				return true;
			}

			return ship.Battles != (int)ShipState.Enable;
		}
	}
}
