/*
 * A stored baseline Value with the EndTime until which it stays valid. TopStatePlayer reuses the
 * same shape.
 */
using System;

namespace Warship.Models.Tops
{
	public class CachedValue
	{
		public DateTime EndTime { get; set; }
		public int Value { get; set; }
	}

	public class TopStatePlayer : CachedValue
	{
	}
}
