using UnityEngine;

/// <summary>
/// Base of the objects that Boot spawns from a pool: OnSpawn runs when one is taken, OnDespawn when it goes back.
/// </summary>
public class BaseObj : BaseBehaviour
{
    private TypedPool pool;

    /// <summary>
    /// How many instances the pool makes at first; zero leaves it to the pool, and the pooled objects that are many say
    /// how many.
    /// </summary>
    public virtual int PreSpawn => 0;

    public void Spawn(TypedPool from)
    {
        pool = from;
        OnSpawn();
    }

    /// <summary>
    /// Returns the object to its pool; one that no pool made is destroyed.
    /// </summary>
    public void Despawn()
    {
        OnDespawn();
        if (pool != null)
        {
            var from = pool;
            pool = null;
            from.Despawn(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected virtual void OnSpawn() { }

    protected virtual void OnDespawn() { }

    public virtual void OnDisable() { }
}
