/*
 * Pairs a template string with an effect; ApplyEffect returns false when no effect is set.
 */
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Data.Effects
{
	public class EffectData
	{
		public string Template { get; set; }
		public Effect Effect { get; set; }

		public bool ApplyEffect(ShipEntity ship)
		{
			if (Effect == null)
				return false;

			return Effect.Apply(ship);
		}
	}
}
