using UnityEngine;


namespace DrataVia
{
    public static class GunTypeTools
    {
        public static GunType ParseGunType(string type)
        {
            type = type.ToLower();
            if (type == "small") {
                return GunType.Small;
            }
            if (type == "heavy") {
                return GunType.Heavy;
            }
            throw new UnityException("Unknown Gun Type: " + type);
        }


        public static string GetStr(GunType type)
        {
            switch (type) {
                case GunType.Small:
                    return "small";
                case GunType.Heavy:
                    return "heavy";
                default:
                    throw new UnityException("Unknown Gun Type: " + type);
            }
        }
    }
}
