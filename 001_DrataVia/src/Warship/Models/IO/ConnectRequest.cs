/*
 * Request pairing an access token with an external token, plus a replace flag.
 */
namespace Warship.Models.IO
{
	public class ConnectRequest
	{
		public string access_token { get; set; }
		public string extern_token { get; set; }
		public bool replace { get; set; }
	}
}
