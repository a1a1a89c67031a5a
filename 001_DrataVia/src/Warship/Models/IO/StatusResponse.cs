/*
 * Server status: the maintenance flag, the maintenance time and the server's current time.
 */
using System;

namespace Warship.Models.IO
{
	public class StatusResponse
	{
		public bool Maintenance { get; set; }

		public DateTime MaintenanceTime { get; set; }

		public DateTime CurrentTime { get; set; }
	}
}
