using System;
using UnityEngine;
using Warship.PhotonPlugin.Client.Contracts.Enums;


namespace DrataVia
{
    public class GunView : BaseBehaviour
    {
        private GunInfo info;

        public int Index => info.index;
        public int Caliber => info.caliber;
        public Broadside Sector => info.sector;
        public GunType Type => info.type;
        public GunSubType SubType => info.subtype;


        public GunView Init(GunInfo _info)
        {
            info = _info;
            switch (Sector) {
                case Broadside.Left:
                    transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                    break;
                case Broadside.Front:
                    transform.localEulerAngles = new Vector3(0f, 90f, 0f);
                    break;
                case Broadside.Right:
                    transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                    break;
                case Broadside.Back:
                    transform.localEulerAngles = new Vector3(0f, 270f, 0f);
                    break;
                default:
                    throw new Exception($"Unsupported Sector Type \"{Sector}\"");
            }
            Disable();
            return this;
        }


        public void Deinit()
        {
            info = null;
            Boot.Despawn(gameObject);
        }
    }
}
