using System;
using EZCameraShake;
using UnityEngine;

namespace DrataVia
{
    /// <summary>
    /// A camera shake set in the inspector; each Instance is a new shake of these values.
    /// </summary>
    [Serializable]
    public class ShakePreset
    {
        [SerializeField] private float magnitude = 1f;
        [SerializeField] private float roughness = 1f;
        [SerializeField] private float fadeIn = 0.1f;
        [SerializeField] private float fadeOut = 1f;

        public CameraShakeInstance Instance => new CameraShakeInstance(magnitude, roughness, fadeIn, fadeOut);
    }
}
