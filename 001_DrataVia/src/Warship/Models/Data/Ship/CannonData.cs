/*
 * Cannon configuration: the Price plus lists of range, damage and reload characteristic entries.
 * ShipsHandlers reads single entries of these lists by level through static data paths.
 */
using System.Collections.Generic;
using Common.Models.Data;
using Common.Models.Price;
using Common.Models.Reward;
using Warship.Models.State.Resources;

namespace Warship.Models.Data.Ship
{
	public class CannonData
	{
		public Price Price { get; set; }

		public List<RangeCharData> Range { get; set; }

		public List<WeaponCharData> Damage { get; set; }

		public List<WeaponCharData> Reload { get; set; }
	}
}
