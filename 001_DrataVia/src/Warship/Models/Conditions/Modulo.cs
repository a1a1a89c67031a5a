/*
 * Passes when the integer at Path is an exact multiple of Value. A missing value gives null, which
 * is not equal to 0, so it fails.
 */
using Common.Models.Condition;
using Common.Models.Data;

namespace Warship.Models.Conditions
{
	public class Modulo : Condition
	{
		public int Value { get; set; }

		public string Path { get; set; }

		public override bool Check(IPlayerData player)
		{
			var result = player.Read<int?>(Path) % Value;
			return result == 0;
		}
	}
}
