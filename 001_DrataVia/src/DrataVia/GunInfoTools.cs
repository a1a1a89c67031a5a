/*
 * Extension methods that parse an underscore-separated gun name into a GunInfo and turn that
 * GunInfo into a spawned, initialised GunView, so a name can flow through as
 * name.ParseGunInfo().SpawnShipGun(parent).
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


namespace DrataVia
{
    public static class GunInfoTools
    {
        public static GunInfo ParseGunInfo(this string name)
        {
            var result = new GunInfo();
            var split = name.Split('_');
            // Split never returns null, so only the length test matters: fewer than six segments
            // is rejected, and a null name throws before this.
            if (split == null || split.Length < 6) {
                throw new NotSupportedException($"Unsupported Gun Info Name \"{name}\"");
            }
            if (!int.TryParse(split[1], out result.index)) {
                throw new UnityException("Unknown Gun Index: " + split[1]);
            }
            // Converts the one-based number in the name to a zero-based index, e.g. "1" becomes 0.
            result.index--;
            if (!int.TryParse(split[3], out result.caliber)) {
                throw new UnityException("Unknown Gun Caliber: " + split[3]);
            }
            result.sector = BroadsideTools.ParseSector(split[4]);
            result.type = GunTypeTools.ParseGunType(split[5]);
            // A seventh segment is optional; without it the subtype is Empty.
            result.subtype = GunSubTypeTools.ParseGunSubType(split.Length > 6 ? split[6] : null);
            return result;
        }


        public static GunView SpawnShipGun(this GunInfo info, Transform parent)
        {
            // The view name is rebuilt from caliber, type and subtype, e.g. caliber 12, Small,
            // Empty gives "Gun_caliber_12_small". Init then orients the spawned view by its
            // sector.
            var gunName = $"Gun_caliber_{info.caliber}_{GunTypeTools.GetStr(info.type)}{GunSubTypeTools.GetStr(info.subtype)}";
            return App.ViewData.SpawnGun(gunName, parent).Init(info);
        }
    }
}
