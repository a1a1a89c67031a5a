using System.Collections;
using UnityEngine;

/// <summary>
/// The game's camera, which Boot places in the map's or the ship's slot.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UnityCamera : MonoBehaviour
{
    private Coroutine fovRoutine;

    public Camera Camera => GetComponent<Camera>();

    public Vector3 WorldToScreen(Vector3 position)
    {
        return Camera.WorldToScreenPoint(position);
    }

    /// <summary>
    /// Moves the field of view to fov over the given seconds.
    /// </summary>
    public void SetFovSmoothly(float fov, float seconds)
    {
        if (fovRoutine != null)
        {
            StopCoroutine(fovRoutine);
        }
        fovRoutine = StartCoroutine(ChangeFov(fov, seconds));
    }

    private IEnumerator ChangeFov(float fov, float seconds)
    {
        var from = Camera.fieldOfView;
        for (var t = 0f; t < seconds; t += Time.deltaTime)
        {
            Camera.fieldOfView = Mathf.Lerp(from, fov, t / seconds);
            yield return null;
        }
        Camera.fieldOfView = fov;
        fovRoutine = null;
    }
}
