/*
 * List of per-ship entries, each holding that ship's flag items and skin items.
 */
using System.Collections.Generic;

namespace Warship.Models.Data.Skins
{
	public class Skins : List<ShipSkinsData>
	{
	}

	public class ShipSkinsData
	{
		public List<SkinItemData> Flags { get; set; }
		public List<SkinItemData> Skins { get; set; }
	}
}
