using Common.Models.Condition;
using Common.Models.Data;

namespace Warship.Models.Data.Triggers
{
	/// <summary>
	/// Fields shared by the reference-based triggers: the state Path, the Reference path that is
	/// read, and the target Value.
	/// </summary>
	public class ReferenceTrigger : Trigger, IDatabaseReference
	{
		public string Path { get; set; }
		public string Reference { get; set; }
		public int Value { get; set; }
	}
}
