/*
 * A composite effect that applies each child effect to the same object in list order. It ignores
 * their results and always returns true.
 */
using System.Collections.Generic;
using Warship.PhotonPlugin.Common;
using Warship.Models.Data.Awards;

namespace Warship.Models.Data.Effects
{
	public class AndEffect : Effect
	{
		public List<Effect> Effects;

		public override bool Apply(object obj)
		{
			foreach (var effect in Effects)
			{
				effect.Apply(obj);
			}

			return true;
		}
	}
}
