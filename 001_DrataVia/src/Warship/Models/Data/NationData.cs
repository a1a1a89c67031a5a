/*
 * A nation entry with its id, name, sort order and the Condition attached to it.
 */
using Common.Models.Condition;

namespace Warship.Models.Data
{
	public class NationData
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public int Sort { get; set; }

		public Condition Condition { get; set; }
	}
}
