// Stands in for EZ Camera Shake (EZCameraShake.CameraShaker, CameraShakeInstance): shakes are kept while they last and do nothing visible; the camera does not move.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    /// <summary>One shake: how it fades in and out, and how much it moves and turns.</summary>
    public class CameraShakeInstance
    {
        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            FadeInDuration = fadeInTime;
            FadeOutDuration = fadeOutTime;
        }

        public float FadeInDuration;
        public float FadeOutDuration;
        public Vector3 PositionInfluence;
        public Vector3 RotationInfluence;

        /// <summary>Game time (Time.time) the shake started at; set by CameraShaker.Shake.</summary>
        public float StartTime { get; internal set; }

        /// <summary>Whether the shake is still fading in or out at the given game time.</summary>
        public bool IsShaking(float time) => time - StartTime < FadeInDuration + FadeOutDuration;
    }

    /// <summary>The shaker on the camera rig. Instance is the last one that woke; its shakes last their fade times and move nothing.</summary>
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance { get; private set; }

        /// <summary>The influences a shake gets when it brings none.</summary>
        public Vector3 DefaultPosInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 DefaultRotInfluence = new Vector3(1, 1, 1);

        private readonly List<CameraShakeInstance> _shakes = new List<CameraShakeInstance>();

        /// <summary>Starts the shake now; one without influences gets the defaults. Returns it.</summary>
        public CameraShakeInstance Shake(CameraShakeInstance shake)
        {
            if (shake == null) return null;
            if (shake.PositionInfluence == Vector3.zero) shake.PositionInfluence = DefaultPosInfluence;
            if (shake.RotationInfluence == Vector3.zero) shake.RotationInfluence = DefaultRotInfluence;
            shake.StartTime = Time.time;
            _shakes.Add(shake);
            return shake;
        }

        private void Awake() => Instance = this;

        private void Update() => _shakes.RemoveAll(s => !s.IsShaking(Time.time));

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}
