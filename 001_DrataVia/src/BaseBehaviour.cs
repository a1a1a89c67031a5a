using UnityEngine;

/// <summary>
/// Base of the game's behaviours: Enable and Disable show or hide the object.
/// </summary>
public class BaseBehaviour : MonoBehaviour
{
    public void Enable()
    {
        SetEnabled(true);
    }

    public void Disable()
    {
        SetEnabled(false);
    }

    public void SetEnabled(bool value)
    {
        gameObject.SetActive(value);
    }
}
