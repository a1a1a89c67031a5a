using UnityEngine;

namespace DrataVia
{
    /// <summary>
    /// A camera that stays where it is put, watching the battle after the player's ship has sunk.
    /// </summary>
    public class ObservingCamera : BaseObj
    {
        public void Init(Vector3 position, Quaternion rotation)
        {
            Enable();
            transform.SetPositionAndRotation(position, rotation);
            Boot.PlaceCam(transform);
        }

        public void Deinit()
        {
            if (Boot.UnityCamera.transform.parent == transform)
            {
                Boot.ReturnCam();
            }
            Disable();
        }
    }
}
