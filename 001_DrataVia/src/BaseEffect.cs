using UnityEngine;

/// <summary>
/// A pooled effect (shot, splash, fire, sinking) placed where it happens; it goes back to its pool after its
/// time, or when Deinit ends it.
/// </summary>
public class BaseEffect : BaseObj
{
    [SerializeField]
    private float lifeTime = 3f;

    public BaseEffect Init()
    {
        return this;
    }

    public BaseEffect Init(Vector3 position, Vector3 direction)
    {
        transform.position = position;
        if (direction != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
        if (lifeTime > 0f)
        {
            Invoke(nameof(Deinit), lifeTime);
        }
        return this;
    }

    /// <summary>
    /// Ends the effect; returns null, so the caller can drop its reference in one line.
    /// </summary>
    public BaseEffect Deinit()
    {
        CancelInvoke();
        if (gameObject.activeSelf)
        {
            Despawn();
        }
        return null;
    }
}
