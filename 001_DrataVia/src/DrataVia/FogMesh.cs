/*
 * Keeps this object under the camera at height 0 every frame, following only the camera's X and Z.
 */
using UnityEngine;

namespace DrataVia
{
    public class FogMesh : BaseObj
    {
        protected override void OnSpawn()
        {
        }

        private void Update()
        {
            var camPos = Boot.UnityCamera.transform.position;

            transform.position = new Vector3(camPos.x, 0, camPos.z);
        }

    }
}
