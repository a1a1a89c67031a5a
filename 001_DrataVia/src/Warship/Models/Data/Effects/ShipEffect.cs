/*
 * Scales one ship characteristic by (1 + Value), with Kind matched against the ShipKindEffect
 * constants. Range scales both effective and maximum range together. It returns false when the
 * target is not a ShipEntity or the Kind is unknown, leaving the ship unchanged. The overload used
 * depends on whether the field is int or double.
 */
using System;
using Warship.PhotonPlugin.Common;
using Warship.Models.Data.Awards;

namespace Warship.Models.Data.Effects
{
	public class ShipEffect : Effect
	{
		public string Kind { get; set; }
		public double Value { get; set; }

		public override bool Apply(object sub)
		{
			var ship = sub as ShipEntity;
			if (ship == null)
				return false;

			switch (Kind)
			{
				case ShipKindEffect.Range:
					ship.Main.EffectiveRange = Mult(ship.Main.EffectiveRange);
					ship.Main.MaxRange = Mult(ship.Main.MaxRange);
					break;
				case ShipKindEffect.Reload:
					ship.Main.Reload = Mult(ship.Main.Reload);
					break;
				case ShipKindEffect.Damage:
					ship.Main.Damage = Mult(ship.Main.Damage);
					break;
				case ShipKindEffect.Health:
					ship.Hull.Health = Mult(ship.Hull.Health);
					break;
				case ShipKindEffect.Durabulity:
					ship.Sail.Durability = Mult(ship.Sail.Durability);
					break;
				case ShipKindEffect.MaxSpeed:
					ship.Sail.MaxSpeed = Mult(ship.Sail.MaxSpeed);
					break;
				case ShipKindEffect.Turntime:
					ship.Handweel.TurnTime = Mult(ship.Handweel.TurnTime);
					break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Integer fields are truncated toward zero after scaling. For example, 10 with Value 0.25
		/// gives 12.5, stored as 12, and with Value -0.25 gives 7.5, stored as 7.
		/// </summary>
		private int Mult(int oldValue)
	    {
            return (int)(oldValue * (1.0 + Value));
	    }
        
		private double Mult(double oldValue)
		{
			return oldValue * (1.0 + Value);
		}
	}
}
