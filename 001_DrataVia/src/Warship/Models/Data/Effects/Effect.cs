/*
 * Base for effects that change a target passed as object; Apply reports success.
 */
using System;
using Warship.PhotonPlugin.Common;
using Warship.Models.Data.Awards;

namespace Warship.Models.Data.Effects
{
	public abstract class Effect
	{
		public string Type
		{
			get;
			set;
		}

		public abstract bool Apply(object ship);
	}
}
