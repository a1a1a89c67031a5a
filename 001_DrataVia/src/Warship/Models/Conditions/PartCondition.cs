/*
 * Base for ship part conditions, holding the ship Model and the required part Level.
 */
using Common.Models.Condition;
using Common.Models.Data;

namespace Warship.Models.Conditions
{
	public class PartCondition : Condition
	{
		public int Model { get; set; }
		public int Level { get; set; }
	}
}
