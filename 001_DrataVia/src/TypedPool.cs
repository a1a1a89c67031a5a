/*
 * Pools copies of one BaseObj original. Init records the original and pre-creates inactive copies
 * under this transform. Spawn hands one out and grows the pool when none are free, and Despawn
 * deactivates a copy and re-parents it here for reuse. list owns every copy, free holds the ones
 * ready to spawn, and spawned holds the ones in use. Deinit despawns and destroys all copies and
 * clears the original and name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable RefCounter001

public class TypedPool : BaseBehaviour
{
    public string ObjName { get; private set; }
    public bool Ready { get; private set; }
    public int SpawnedCount { get { return spawned.Count; } }

    List<BaseObj> list = new List<BaseObj>();
    Stack<BaseObj> free = new Stack<BaseObj>();
    List<BaseObj> spawned = new List<BaseObj>();
    BaseObj orig;

    public void Deinit()
    {
        while (spawned.Count > 0) spawned[0].Despawn();
        // Cleared after the despawn loop, because this pool's Despawn pushes items back onto free.
        free.Clear();

        while (list.Count > 0)
        {
            BaseObj item = list[0];
            list.RemoveAt(0);
            Destroy(item.gameObject);
        }

        orig = null;
        ObjName = null;
        Ready = false;
    }

    public void Init<T>(T _orig, string _objName) where T: BaseObj
    {
        orig = _orig;
        ObjName = _objName;
        Enlarge();
        Ready = true;
    }

    private int NewCapacity()
    {
        if (list.Count == 0)
        {
            // With PreSpawn at 0 or below, the first batch is 4 copies, and each later growth
            // doubles the total: 8, 16, 32.
            return (orig.PreSpawn <= 0) ? 4 : orig.PreSpawn;
        }
        return list.Count * 2;
    }

    private void Enlarge()
    {
        int newCapacity = NewCapacity();

        while (list.Count < newCapacity)
        {
            // Each copy is placed under the pool, named ObjName and deactivated before being
            // counted as free.
            BaseObj inst = Instantiate<BaseObj>(orig, transform, false);
            inst.name = ObjName;
            inst.gameObject.SetActive(false);
            list.Add(inst);
            free.Push(inst);
        }
    }

    public T Spawn<T>(Transform parent) where T : BaseObj
    {
        // When no copy is free, Enlarge adds as many copies as already exist, so the second
        // SpawnFromFree always finds one.
        if (free.Count > 0)
            return SpawnFromFree<T>(parent);
        else Enlarge();
        return SpawnFromFree<T>(parent);
    }

    private T SpawnFromFree<T>(Transform parent) where T : BaseObj
    {
        BaseObj res = free.Pop();
        spawned.Add(res);
        // Pose is reset to world zero, and to zero local pose after reparenting under a parent,
        // so the spawned object starts at zero local pose there.
        res.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
        if (parent != null)
        {
            res.transform.SetParent(parent, false);
            res.transform.localPosition = Vector3.zero;
            res.transform.localRotation = Quaternion.identity;
        }
        res.gameObject.SetActive(true);
        res.Spawn(this);
        // The cast gives null if the copy is not a T, yet the copy stays active and counted as
        // spawned.
        return res as T;
    }

    public void Despawn(BaseObj res)
    {
        res.gameObject.SetActive(false);
        // Parked back under the pool, keeping its local pose, while inactive.
        res.transform.SetParent(transform, false);
        free.Push(res);
        spawned.Remove(res);
    }
}

#pragma warning restore RefCounter001
