using UnityEngine;
using Warship.PhotonPlugin.Client.Contracts.Enums;


namespace DrataVia
{
    public class GunInfo
    {
        public int index;
        public int caliber;
        public Broadside sector;
        public GunType type;
        public GunSubType subtype;
    }
}
