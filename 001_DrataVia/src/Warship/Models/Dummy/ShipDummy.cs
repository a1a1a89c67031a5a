/*
 * A ship entity extended with display, ownership, skin and handling fields. IsBought and
 * IsRentOver compare Battles with the ShipState Enable and Over markers, so one integer encodes
 * both ownership and rental state.
 */
using System.Collections.Generic;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Dummy
{
	public class ShipDummy : ShipEntity
	{
		public bool IsBought { get { return Battles == (int)ShipState.Enable; } }
		public bool IsRentOver { get { return Battles == (int)ShipState.Over; } }

		public int Battles { get; set; }

		public int Rank { get; set; }

		public bool Enabled { get; set; }

		public string Name { get; set; }

		public string Info { get; set; }

		public int Gunbattery { get; set; }

		public int SupportCount { get; set; }

		public string Template { get; set; }

		public int Flag { get; set; }

		public int Skin { get; set; }

		public List<int> Skins { get; set; }
		public List<int> Flags { get; set; }

		public double SpeedReaction { get; set; }
		public double TurnReaction { get; set; }

		public double Mass { get; set; }

		public ShipDummy()
		{
		}

		/// <summary>
		/// Copies only Id and the five part fields: Hull, Handweel, Main, Support and Sail.
		/// Battles, Name, skins and every other added field keep their defaults.
		/// </summary>
		public ShipDummy(ShipEntity ship)
		{
			Id = ship.Id;
			Hull = ship.Hull;
			Handweel = ship.Handweel;
			Main = ship.Main;
			Support = ship.Support;
			Sail = ship.Sail;
		}
	}
}
