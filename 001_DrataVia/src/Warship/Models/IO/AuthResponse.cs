/*
 * Authentication response carrying the player object and the issued tokens.
 */
namespace Warship.Models.IO
{
	public class AuthResponse
	{
		public object player { get; set; }
		public TokenResponse tokens { get; set; }
	}
}
