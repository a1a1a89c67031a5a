using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The boot object, kept for the whole run beside App: it creates the game's objects from their prefabs (named
/// after their class), keeps a pool per prefab, loads the maps, owns the camera, and runs timers and coroutines
/// for the classes that are not behaviours.
/// </summary>
public class Boot : MonoBehaviour
{
    /// <summary>
    /// The name of an event's arguments, for the events that carry one.
    /// </summary>
    public class MyEventArgsName : EventArgs
    {
        public string Name;
    }

    private static Boot instance;
    private static readonly Dictionary<string, TypedPool> pools = new Dictionary<string, TypedPool>();
    private static Localization localization;
    private static UnityCamera unityCamera;
    private static int lastSecond;

    /// <summary>
    /// The number of this game's window where several run side by side; it spaces out their automatic battles.
    /// </summary>
    public static int WndNum;

    public static event Action<int> OnSecondTick;

    private static Boot Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Boot>();
            }
            return instance;
        }
    }

    public static Transform Transform => Instance.transform;

    public static Localization Localization => localization != null ? localization : (localization = Create<Localization>());

    public static Map Map { get; private set; }

    public static UnityCamera UnityCamera => unityCamera != null ? unityCamera : (unityCamera = Create<UnityCamera>());

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        var second = (int)Time.realtimeSinceStartup;
        if (second != lastSecond)
        {
            lastSecond = second;
            OnSecondTick?.Invoke(second);
        }
    }

    /// <summary>
    /// One instance of the prefab named after T, under the parent (the boot object by default); a BaseObj gets its
    /// OnSpawn, as one taken from a pool does.
    /// </summary>
    public static T Create<T>(Transform parent = null) where T : Component
    {
        var prefab = Resources.Load<T>(typeof(T).Name);
        if (prefab == null)
        {
            throw new Exception($"Prefab \"{typeof(T).Name}\" Not Found");
        }
        var created = Instantiate(prefab, parent != null ? parent : Transform, false);
        created.name = typeof(T).Name;
        (created as BaseObj)?.Spawn(null);
        return created;
    }

    private static TypedPool Pool(string name, Func<BaseObj> prefab)
    {
        if (!pools.TryGetValue(name, out var pool) || pool == null)
        {
            var holder = new GameObject("Pool " + name);
            holder.transform.SetParent(Transform, false);
            pool = holder.AddComponent<TypedPool>();
            var orig = prefab();
            if (orig == null)
            {
                throw new Exception($"Prefab \"{name}\" Not Found");
            }
            pool.Init(orig, name);
            pools[name] = pool;
        }
        return pool;
    }

    private static TypedPool Pool<T>(string name) where T : BaseObj => Pool(name, () => Resources.Load<T>(name));

    /// <summary>A prefab that holds no BaseObj (a view) is pooled as a plain BaseObj.</summary>
    private static TypedPool Pool(GameObject prefab) => Pool(prefab.name, () => prefab.GetComponent<BaseObj>() ?? prefab.AddComponent<BaseObj>());

    public static void PreSpawn<T>() where T : BaseObj => Pool<T>(typeof(T).Name);

    public static void PreSpawn<T>(string name) where T : BaseObj => Pool<T>(name);

    public static void PreSpawn(GameObject prefab) => Pool(prefab);

    public static T Spawn<T>(Transform parent = null) where T : BaseObj => Pool<T>(typeof(T).Name).Spawn<T>(parent);

    public static T Spawn<T>(string name) where T : BaseObj => Pool<T>(name).Spawn<T>(null);

    public static GameObject Spawn(GameObject prefab) => Spawn(null, prefab);

    public static GameObject Spawn(Transform parent, GameObject prefab) => Pool(prefab).Spawn<BaseObj>(parent).gameObject;

    /// <summary>
    /// Sends every spawned T back to its pool.
    /// </summary>
    public static void UnSpawn<T>() where T : BaseObj
    {
        if (pools.TryGetValue(typeof(T).Name, out var pool) && pool != null)
        {
            foreach (var obj in pool.GetComponentsInChildren<T>())
            {
                obj.Despawn();
            }
        }
    }

    public static void Despawn(GameObject obj)
    {
        var pooled = obj.GetComponent<BaseObj>();
        if (pooled != null)
        {
            pooled.Despawn();
        }
        else
        {
            Destroy(obj);
        }
    }

    public static void WaitTime(float seconds, Action callback) => Instance.StartCoroutine(WaitTimeImpl(seconds, callback));

    private static IEnumerator WaitTimeImpl(float seconds, Action callback)
    {
        yield return new WaitForSeconds(seconds);
        callback();
    }

    public static void WaitFrames(int frames, Action callback) => Instance.StartCoroutine(WaitFramesImpl(frames, callback));

    private static IEnumerator WaitFramesImpl(int frames, Action callback)
    {
        for (var i = 0; i < frames; i++)
        {
            yield return null;
        }
        callback();
    }

    public static Coroutine StartCoRoutine(IEnumerator routine) => Instance.StartCoroutine(routine);

    public static void StopCoRoutine(Coroutine routine)
    {
        if (routine != null)
        {
            Instance.StopCoroutine(routine);
        }
    }

    /// <summary>
    /// Loads the map's scene, finds its Map and calls back.
    /// </summary>
    public static void LoadMap(string scene, Action loaded, bool async = false)
    {
        if (Map != null)
        {
            Map.Unload();
            Map = null;
        }
        ReturnCam();
        SceneManager.LoadSceneAsync(scene).completed += operation =>
        {
            Map = FindObjectOfType<Map>();
            if (Map != null)
            {
                Map.Load();
            }
            loaded();
        };
    }

    /// <summary>
    /// Puts the camera in the slot.
    /// </summary>
    public static void PlaceCam(Transform slot)
    {
        var cam = UnityCamera.transform;
        cam.SetParent(slot, false);
        cam.localPosition = Vector3.zero;
        cam.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Takes the camera back to the boot object, so it outlives the map.
    /// </summary>
    public static void ReturnCam()
    {
        UnityCamera.transform.SetParent(Transform, false);
    }
}
