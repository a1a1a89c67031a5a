/*
 * Rotates its transform by _speedByDirection Euler degrees every frame, so the rate follows frame
 * count rather than elapsed time.
 */
using UnityEngine;

public class InfinityRotation : MonoBehaviour
{
    [SerializeField]
    private Vector3 _speedByDirection;

    void Update()
    {
        this.transform.Rotate(_speedByDirection);
    }
} 
