// Stands in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject): written from the game's calls. Objects live in the scene that the frame loop (Engine) runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _id = ++_nextId;
        internal bool Destroyed;

        public virtual string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public override string ToString() => $"{name} ({GetType().Name})";

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && Destroyed);
        public override int GetHashCode() => _id;

        public static bool operator ==(Object a, Object b)
        {
            var aNull = ReferenceEquals(a, null) || a.Destroyed;
            var bNull = ReferenceEquals(b, null) || b.Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.Destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0f) Engine.Schedule(Time.time + t, () => Destroy(obj));
            else Engine.MarkDestroyed(obj);
        }

        public static void DestroyObject(Object obj, float t = 0f) => Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.KeepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Engine.Clone(original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = (T)Engine.Clone(original, parent, true, position, rotation);
            return clone;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null, false);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(GameObject) == typeof(T))
                return Engine.SceneObjects().Where(g => g.activeInHierarchy).Cast<T>().ToArray();
            return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<T>().ToArray();
        }

        internal virtual Object MemberwiseCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++_nextId;
            return copy;
        }
    }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeepOnLoad;
        /// <summary>A prefab stands outside the scene: nothing runs on it until it is instantiated.</summary>
        internal bool IsPrefab;
        internal bool ActiveSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            IsPrefab = Engine.MakingPrefab;
            AddInternal(components.Any(typeof(RectTransform).IsAssignableFrom) ? new RectTransform() : new Transform());
            Engine.Register(this);
            foreach (var type in components.Where(c => !typeof(Transform).IsAssignableFrom(c)))
                AddComponent(type);
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => ActiveSelf;
        public bool activeInHierarchy => ActiveSelf && !Destroyed && !IsPrefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This stub always gives the active scene; Unity gives the scene the object belongs to,
        /// which differs for additively loaded scenes and for objects kept by DontDestroyOnLoad.
        /// </summary>
        public Scene scene => SceneManager.GetActiveScene();

        /// <summary>
        /// An undefined tag just compares unequal here, where Unity reports an error.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (ActiveSelf == value) return;
            var before = Engine.ActiveBehaviours(this).ToList();
            ActiveSelf = value;
            Engine.ActivationChanged(this, before);
        }

        internal Component AddInternal(Component component)
        {
            component.GameObjectSet(this);
            Components.Add(component);
            return component;
        }

        /// <summary>A UI component needs a RectTransform: it takes the Transform's place, pose and hierarchy.</summary>
        private void UseRectTransform()
        {
            var old = transform;
            var rect = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rect.GameObjectSet(this);
            rect.ParentRef = old.ParentRef;
            rect.Children = old.Children;
            foreach (var child in rect.Children) child.ParentRef = rect;
            if (old.ParentRef != null) old.ParentRef.Children[old.ParentRef.Children.IndexOf(old)] = rect;
            Components[0] = rect;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type) && !(transform is RectTransform)) UseRectTransform();
            var component = (Component)Serialized.Defaults(Activator.CreateInstance(type, true));
            AddInternal(component);
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true).SelectMany(r => r.Types))
                if (GetComponent(required) == null) AddComponent(required);
            Engine.Added(component);
            return component;
        }

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => !c.Destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => Components.FirstOrDefault(c => !c.Destroyed && c.GetType().Name == type);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => Components.Where(c => !c.Destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (go.Destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.Children.ToList())
                Collect(child.gameObject, includeInactive, result);
        }

        public void GetComponentsInChildren<T>(List<T> result) => GetComponentsInChildren(false, result);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        /// <summary>
        /// Inactive ancestors are searched too in this stub, while Unity's GetComponentInParent
        /// without includeInactive looks only at active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// includeInactive is ignored: every ancestor is searched, where Unity skips inactive ones
        /// unless it is true.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent) result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        /// <summary>
        /// The options are ignored, so RequireReceiver raises no error when no behaviour has the
        /// method, as it does in Unity.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName);

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in GetComponents<MonoBehaviour>())
                Engine.Call(behaviour, methodName, value == null ? null : new[] { value });
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                var root = Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.transform.parent == null && g.name == parts[0]);
                return root == null ? null : root.transform.Find(string.Join("/", parts.Skip(1)))?.gameObject;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject FindWithTag(string tag) => Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        internal void GameObjectSet(GameObject go) => _gameObject = go;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }

        public bool CompareTag(string value) => _gameObject.CompareTag(value);
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> result) => _gameObject.GetComponentsInChildren(result);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => _gameObject.GetComponentsInChildren(includeInactive, result);
        public void SendMessage(string methodName, object value = null) => _gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => _gameObject.SendMessage(methodName, options);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                var wasActive = isActiveAndEnabled;
                _enabled = value;
                Engine.EnabledChanged(this, wasActive);
            }
        }

        public bool isActiveAndEnabled => _enabled && !Destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, null), methodName);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine, null);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, null, routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutine(this, methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>A new instance with the serializer's defaults; then, as in Unity, its Awake and OnEnable.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Serialized.Defaults(Activator.CreateInstance(type, true));
            // GetMethod does not find a private Awake or OnEnable declared in a base class, which
            // Unity still calls, so such messages are skipped here.
            foreach (var message in new[] { "Awake", "OnEnable" })
                type.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(asset, null);
            return asset;
        }
    }

    /// <summary>
    /// What the serializer gives a new script object: a serialized field left null holds an empty string, list or
    /// array, or a new instance of its [Serializable] class (filled the same way, seven levels deep).
    /// </summary>
    internal static class Serialized
    {
        public static object Defaults(object target, int depth = 0)
        {
            for (var type = target.GetType(); depth < 7 && type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var kind = field.FieldType;
                    if (field.GetValue(target) != null || field.IsInitOnly || field.IsNotSerialized
                        || !(field.IsPublic || field.IsDefined(typeof(SerializeField)))) continue;
                    if (kind == typeof(string)) field.SetValue(target, "");
                    else if (kind.IsArray) field.SetValue(target, Array.CreateInstance(kind.GetElementType(), 0));
                    else if (kind.IsGenericType && kind.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(kind));
                    else if (kind.IsClass && !kind.IsAbstract && !kind.IsGenericType && kind.IsSerializable && kind.Assembly != typeof(object).Assembly
                             && !typeof(Object).IsAssignableFrom(kind) && kind.GetConstructor(Type.EmptyTypes) != null)
                        field.SetValue(target, Defaults(Activator.CreateInstance(kind), depth + 1));
                }
            return target;
        }
    }
}
