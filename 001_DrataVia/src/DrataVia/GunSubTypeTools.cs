/*
 * Converts gun subtypes between GunSubType values and the name fragments used to find gun views.
 * Parsing ignores case, and unknown values throw.
 */
using UnityEngine;


namespace DrataVia
{
    public static class GunSubTypeTools
    {
        public static GunSubType ParseGunSubType(string type)
        {
            // Null or empty means no subtype, so a gun name without a seventh segment still
            // parses.
            if (string.IsNullOrEmpty(type)) {
                return GunSubType.Empty;
            }
            type = type.ToLower();
            if (type == "barrel") {
                return GunSubType.Barrel;
            }
            throw new UnityException("Unknown Gun Sub Type: " + type);
        }


        public static string GetStr(GunSubType type)
        {
            switch (type) {
                case GunSubType.Empty:
                    return string.Empty;
                case GunSubType.Barrel:
                    // Carries its own leading underscore so that Empty can contribute nothing to
                    // the joined name.
                    return "_barrel";
                default:
                    throw new UnityException("Unknown Gun Sub Type: " + type);
            }
        }
    }
}
