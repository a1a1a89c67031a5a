/*
 * Request body that carries only an access token.
 */
namespace Warship.Models.IO
{
	public class BattleTokenRequest
	{
		public string access_token { get; set; }
	}
}
