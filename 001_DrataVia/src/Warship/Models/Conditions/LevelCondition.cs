/*
 * Passes when the player level reaches Level. That level is derived from the stored experience
 * through the backend level table. The dictionary constructor takes Level from the "level" key.
 */
using System.Collections.Generic;
using Common.Models.Condition;
using Common.Models.Data;
using DrataVia;
using Warship.Models.Data.Levels;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Conditions
{
	public class LevelCondition : Condition
	{
		public int Level { get; set; }

		public LevelCondition()
		{
		}

		public LevelCondition(IDictionary<string, object> data)
			: base(data)
		{
			Level = (int)data["level"];
		}

		public override bool Check(IPlayerData player)
		{
			var levels = App.Backend.Levels;
			// Value is read directly, so a player with no stored experience throws instead of
			// failing.
			return LevelsData.GetLevel(player.Read<int?>("experience").Value, levels) >= Level;
		}
	}
}
