/*
 * String values accepted by ShipEffect.Kind. Note that Durabulity uses "sailhealth" and selects
 * sail durability.
 */
using System;
using Warship.PhotonPlugin.Common;
using Warship.Models.Data.Awards;

namespace Warship.Models.Data.Effects
{
	public class ShipKindEffect
	{
		public const string Range = "range";
		public const string Reload = "reload";
		public const string Damage = "damage";
		public const string Health = "health";
		public const string Durabulity = "sailhealth";
		public const string MaxSpeed = "maxspeed";
		public const string Turntime = "turntime";
	}
}
