/*
 * Constant names "flags" and "skins" for the flag and skin collections.
 */
namespace Warship.Models.Data.Skins
{
	public class SkinKind
	{
		public const string Flags = "flags";
		public const string Skins = "skins";
	}
}
