/*
 * Reward bundle held as public fields: experience plus money, chests and consumables.
 */
using Warship.Models.State;
using Warship.Models.State.Resources;
using Warship.PhotonPlugin.Common;
using Warship.Runtime.State.Resources;

namespace Warship.Models.Data
{
	public class RewardsData
	{
		public int exp;
		public Money money;
		public Chests chests;
		public Consumables consumables;
	}
}
