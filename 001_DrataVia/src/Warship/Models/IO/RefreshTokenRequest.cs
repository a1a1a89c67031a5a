/*
 * Request carrying a refresh token together with an aId value.
 */
namespace Warship.Models.IO
{
	public class RefreshTokenRequest
	{
		public string refresh_token { get; set; }
		public string aId { get; set; }
	}
}
