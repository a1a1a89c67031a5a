/*
 * Links a collider object to its Ship and part type, switches all child colliders between trigger
 * and solid, and shakes the camera when the player's own ship collides. SetShip must run before
 * any collision, since OnCollisionEnter reads Ship.IsMine.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;
using EZCameraShake;
using UnityEngine;


namespace DrataVia
{
    public class ShipCollider : BaseBehaviour
    {
        public Ship Ship { get; private set; }
        public void SetShip(Ship val) { Ship = val; }
        public PartType PartType { get; private set; }
        public void SetPartType(PartType val) { PartType = val; }

        public void SetTriggers(bool set)
        {
            foreach (var c in GetComponentsInChildren<Collider>())
                c.isTrigger = set;
        }

        private void OnCollisionEnter(Collision other)
        {
            if (Ship.IsMine)
            {
                CameraShaker.Instance?.Shake(App.ViewData?.CameraShakeEffects.ShipCollide.Instance);
            }
        }
    }
}
