using UnityEngine;

namespace DrataVia
{
    /// <summary>
    /// The menu's camera rig: it orbits the ship shown in the harbor, or the place where the player's ship sank.
    /// </summary>
    public class MenuCamera : OrbitCamera
    {
        public void Init(Vector3 point)
        {
            Enable();
            SetTarget(point);
        }

        public void InitAsDeathCam(Vector3 point)
        {
            Init(point);
        }

        /// <summary>
        /// Frames a ship by its size: the slot stands frontDist behind the pivot, which is raised to the ship's height.
        /// </summary>
        public void SetTarget(float frontDist, float heightMax, bool immediate)
        {
            Pivot.localPosition = Vector3.up * heightMax;
            CamSlot.localPosition = -Vector3.forward * frontDist;
        }

        public void Deinit()
        {
            Disable();
        }
    }
}
