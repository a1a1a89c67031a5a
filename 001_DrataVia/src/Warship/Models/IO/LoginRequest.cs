/*
 * Login bodies for username and password, and for a single auth code.
 */
namespace Warship.Models.IO
{
	public class LoginRequest
	{
		public string username { get; set; }
		public string password { get; set; }
	}

	public class AuthCodeLoginRequest
	{
		public string auth_code { get; set; }
	}
}
