/*
 * Two login bodies: one with a token plus aId, and one with a token alone.
 */
namespace Warship.Models.IO
{
	public class GTokenAndAndroidId
	{
		public string token { get; set; }
		public string aId { get; set; }
	}

	public class GoogleTokenLoginRequest
	{
		public string token { get; set; }
	}
}
