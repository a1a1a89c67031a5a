using Common.Models.Data;

namespace Warship.Models.Tops
{
	/// <summary>
	/// The tops a player has entered, kept in the document under "tops/{name}" with the end of the top's
	/// current period.
	/// </summary>
	public class PlayerTops
	{
		/// <summary>
		/// Enters the player in the top when its condition lets them; false for a top that is not there.
		/// </summary>
		public bool Enter(IPlayerData player, string top)
		{
			var data = player.StaticData.Read<TopData>("tops/" + top);
			if (data == null || (data.Condition != null && !data.Condition.Check(player)))
			{
				return false;
			}

			return player.Update("tops/" + top, new TopStatePlayer { EndTime = TopData.NextEnd(data.FirstEnd, data.Period) }).Success;
		}
	}
}
