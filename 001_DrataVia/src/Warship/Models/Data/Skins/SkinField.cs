/*
 * Constant names "flag" and "skin" for single flag and skin fields.
 */
namespace Warship.Models.Data.Skins
{
	public class SkinField
	{
		public const string Flags = "flag";
		public const string Skins = "skin";
	}
}
