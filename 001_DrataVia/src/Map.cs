/*
 * Load and Unload only forward to the overridable OnLoad and OnUnload hooks.
 */
using UnityEngine;

public class Map : BaseBehaviour {

    public void Load() {
        OnLoad();
    }

    public void Unload() {
        OnUnload();
    }

    protected virtual void OnLoad() { }

    protected virtual void OnUnload() { }
}
