namespace Warship.PhotonPlugin.Common
{
	/// <summary>
	/// What a ship's Battles count means besides the rental battles left: Enable is a ship that is
	/// owned, Over a rental that is used up.
	/// </summary>
	public enum ShipState
	{
		Enable = -1,
		Over = 0
	}
}
