/*
 * Connection entry for one server: name, info text, host and port.
 */
using UnityEngine;

namespace Warship.Models.Data
{
	public class ServerData
	{
		public string Name { get; set; }

		public string Info { get; set; }

		public string Host { get; set; }

		public int Port { get; set; }
	}
}
