/*
 * Vector helpers for camera shake: per-axis angle damping and component-wise multiplication.
 */
using UnityEngine;

namespace EZCameraShake
{
    public class CameraUtilities
    {

        public static Vector3 SmoothDampEuler(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
        {
            Vector3 result = new Vector3();

            // SmoothDampAngle takes the short way across 0/360, so going from 350 to 10 moves 20
            // degrees; the caller must keep velocity between calls.
            result.x = Mathf.SmoothDampAngle(current.x, target.x, ref velocity.x, smoothTime);
            result.y = Mathf.SmoothDampAngle(current.y, target.y, ref velocity.y, smoothTime);
            result.z = Mathf.SmoothDampAngle(current.z, target.z, ref velocity.z, smoothTime);

            return result;
        }

        public static Vector3 MultiplyVectors(Vector3 v, Vector3 w)
        {

            // v is a struct copy, so the caller's vector is left unchanged.
            v.x *= w.x;
            v.y *= w.y;
            v.z *= w.z;

            return v;

        }

    }
}
