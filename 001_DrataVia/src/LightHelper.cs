using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightHelper : MonoBehaviour
{
    /// <summary>
    /// Threshold in megabytes, as reported by SystemInfo.systemMemorySize.
    /// </summary>
    [SerializeField] private int _shadowMinMemorySize = 1024;

    private void Awake()
    {
        Light light = GetComponent<Light>();

        // we disable shadows if system memory size is very low.
        light.shadows = SystemInfo.systemMemorySize < _shadowMinMemorySize ? LightShadows.None : light.shadows;
    }
}
