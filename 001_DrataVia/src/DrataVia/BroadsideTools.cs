/*
 * Converts a sector name to a Broadside value regardless of letter case, so "Front", "FRONT" and
 * "front" all give Broadside.Front.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;

namespace DrataVia
{
    public static class BroadsideTools
    {
        public static Broadside ParseSector(string sector)
        {
            // Lowercasing first makes the match case-insensitive; a null string throws here,
            // before the switch.
            sector = sector.ToLower();

            switch (sector)
            {
                case "front":
                    {
                        return Broadside.Front;
                    }
                case "right":
                    {
                        return Broadside.Right;
                    }
                case "back":
                    {
                        return Broadside.Back;
                    }
                case "left":
                    {
                        return Broadside.Left;
                    }
                default:
                    // Any other name throws, with the lowercased text in the message.
                    throw new UnityEngine.UnityException("Unknown Sector Type: " + sector);
            }
        }
    }
}
