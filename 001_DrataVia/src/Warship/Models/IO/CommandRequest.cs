/*
 * Request body naming a command and its parameter list.
 */
using System.Collections.Generic;

namespace Warship.Models.IO
{
	public class CommandRequest
	{
		public string command { get; set; }
		public List<object> parameters { get; set; }
	}
}
