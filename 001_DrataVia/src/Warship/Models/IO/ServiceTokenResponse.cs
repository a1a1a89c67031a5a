/*
 * Response with battle and profile tokens and a flag saying whether battle is allowed.
 */
namespace Warship.Models.IO
{
	public class ServiceTokenResponse
	{
		public string battle_token { get; set; }
		public string profile_token { get; set; }
		public bool can_battle { get; set; }
	}
}
