/*
 * Room settings for a battle, turned into a Photon Hashtable of custom room properties and rebuilt
 * from one. ToHashtable stamps the chosen map (or a random non-tutorial one), the mode, the timing
 * fields, a caller-supplied revnum and a Unix timestamp. FromHashtable reads back only the map,
 * mode, player cap and timings, and leaves every absent key at the field defaults.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using UnityEngine;
using Common.Models.Data;

namespace DrataVia
{

    [Serializable]
	public class RoomProps
	{
		// any ratios should not dive into room properties
		public static string[] LobbyFields = new string[] { "map", "mode", "revnum", "open", "tutorial"};

		public int maxPlayers = 10;
		public int gatheringTime = 7;
		public int loadingTime = 15;
		public int startTime = 3;
		public int matchTime = 600;
		public bool useRandomMap = true;

		/// <summary>
		/// One shared instance: changing its fields changes what every caller of Default sees.
		/// </summary>
		static RoomProps def = new RoomProps();
		public static RoomProps Default { get { return def; } }

		public MapsBattle map;
		
		public BattleModes mode;
		
		public Hashtable ToHashtable(int revnum) 
		{
			List<int> maps = new List<int>();
			// Candidates are the enum values 0 to 5 minus the two tutorial maps; Random.Range with
			// int bounds excludes the upper one, so each candidate is equally likely.
			for (int i = 0; i < 6; i++)
			{
				var mapNum = (MapsBattle)i;
				if (mapNum == MapsBattle.Map_Battle_Tutorial || mapNum == MapsBattle.Map_Battle_Tutorial1x1) continue;
				maps.Add(i);
			}

			int mapnum = (int)map;

			if (useRandomMap) {
				var ind = UnityEngine.Random.Range(0, maps.Count);
				mapnum = (maps[ind]);
			}

			int unixtime = TimeUtils.GetUnixTimeStamp();

			return new Hashtable { 
				{"open", 1},
				{"map", mapnum},
				{"mode", (int)mode},
				{"MaxPlayers", maxPlayers},
				{"GatheringTime", gatheringTime},
				{"LoadingTime", loadingTime},
				{"StartTime", startTime},
				{"MatchTime", matchTime},
				{"revnum", revnum },
				{"t", unixtime },
			};
		}

        public static RoomProps FromHashtable(Hashtable table) 
		{
			RoomProps room = new RoomProps();

			// Each value must be a boxed int; any other type throws InvalidCastException on
			// unboxing.
			if (table.ContainsKey("map")) room.map = (MapsBattle)(int)table["map"];
			if (table.ContainsKey("mode")) room.mode = (BattleModes)(int)table["mode"];
			if (table.ContainsKey("MaxPlayers")) room.maxPlayers = (int)table["MaxPlayers"];
			if (table.ContainsKey("GatheringTime")) room.gatheringTime = (int)table["GatheringTime"];
			if (table.ContainsKey("LoadingTime")) room.loadingTime = (int)table["LoadingTime"];
			if (table.ContainsKey("StartTime")) room.startTime = (int)table["StartTime"];
			if (table.ContainsKey("MatchTime")) room.matchTime = (int)table["MatchTime"];

			return room;
		}
	}
}
