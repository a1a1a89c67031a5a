// Stands in for the Unity engine's player loop: the host (or a test) calls Engine.Frame() to run one frame,
// which sends the MonoBehaviour messages, runs the fixed steps (FixedUpdate and physics), the navigation agents' walk,
// coroutines and invokes, and destroys what was destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The time one frame lasts.</summary>
        public static float FrameTime = 1f / 30f;

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly HashSet<Behaviour> Awoken = new HashSet<Behaviour>();
        private static readonly HashSet<Behaviour> Started = new HashSet<Behaviour>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly List<Timer> Timers = new List<Timer>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly System.Collections.Concurrent.ConcurrentQueue<Action> Posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();
        internal static bool MakingPrefab;
        private static float FixedTime;

        public static int FrameCount { get; private set; }

        /// <summary>Runs frames until Application.Quit or the count.</summary>
        public static void Run(int frames)
        {
            for (var i = 0; i < frames && !Application.QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            FrameCount++;
            Time.Advance(FrameTime);
            // What was posted before the frame began: what those post runs on the next frame.
            for (var count = Posted.Count; count > 0 && Posted.TryDequeue(out var posted); count--) posted();
            SceneManager.RunPending();
            foreach (var behaviour in Live())
                if (Started.Add(behaviour)) Call(behaviour, "Start", null, true);
            // The fixed steps that the frame's time holds: FixedUpdate, then the physics step.
            while (FixedTime + Time.fixedDeltaTime <= Time.time)
            {
                FixedTime += Time.fixedDeltaTime;
                foreach (var behaviour in Live()) Call(behaviour, "FixedUpdate", null);
                Physics.Step(Time.fixedDeltaTime);
            }
            foreach (var behaviour in Live()) Call(behaviour, "Update", null);
            // The navigation agents walk after the Updates that set their destinations, as Unity's do.
            foreach (var agent in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<AI.NavMeshAgent>())) agent.Walk(Time.deltaTime);
            RunTimers();
            StepRoutines(false);
            foreach (var behaviour in Live()) Call(behaviour, "LateUpdate", null);
            StepRoutines(true);
            FlushDestroyed();
        }

        /// <summary>Forgets every object, so a test starts from an empty scene.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToList()) DestroyNow(go);
            Objects.Clear();
            Awoken.Clear();
            Started.Clear();
            DestroyQueue.Clear();
            Routines.Clear();
            Timers.Clear();
            while (Posted.TryDequeue(out _)) { }
            Application.QuitRequested = false;
        }

        internal static void Schedule(float time, Action action) => Later(action, time - Time.time);

        /// <summary>
        /// Runs the action on a later frame, once the seconds of game time have passed (how the stand-ins of outside
        /// services answer); disposing the result cancels it.
        /// </summary>
        public static IDisposable Later(Action action, float seconds = 0f)
        {
            var timer = new Timer { Time = Time.time + Math.Max(0f, seconds), Action = action, Frame = FrameCount };
            Timers.Add(timer);
            return new Cancellation(() => Timers.Remove(timer));
        }

        private sealed class Cancellation : IDisposable
        {
            private readonly Action _cancel;
            public Cancellation(Action cancel) { _cancel = cancel; }
            public void Dispose() => _cancel();
        }
        /// <summary>Runs the action on the frame loop at the next frame (from any thread).</summary>
        internal static void Post(Action action) => Posted.Enqueue(action);

        internal static IEnumerable<GameObject> SceneObjects() => Objects.Where(g => !g.Destroyed && !g.IsPrefab).ToList();

        private static List<MonoBehaviour> Live() =>
            Objects.Where(g => !g.Destroyed && !g.IsPrefab && g.activeInHierarchy)
                .SelectMany(g => g.Components.OfType<MonoBehaviour>())
                .Where(b => b.isActiveAndEnabled && Awoken.Contains(b)).ToList();

        internal static void Register(GameObject go) => Objects.Add(go);

        internal static IEnumerable<Behaviour> ActiveBehaviours(GameObject go) =>
            go.IsPrefab ? Enumerable.Empty<Behaviour>() : go.GetComponentsInChildren<Behaviour>(true).Where(b => b.isActiveAndEnabled);

        internal static void Added(Component component)
        {
            var go = component.gameObject;
            if (go.IsPrefab || !(component is Behaviour behaviour) || !go.activeInHierarchy) return;
            Awake(behaviour);
            if (behaviour.isActiveAndEnabled) Call(behaviour, "OnEnable", null);
        }

        private static void Awake(Behaviour behaviour)
        {
            if (Awoken.Add(behaviour)) Call(behaviour, "Awake", null);
        }

        /// <summary>Sends Awake/OnEnable to what became active and OnDisable to what stopped being active.</summary>
        internal static void ActivationChanged(GameObject go, List<Behaviour> before)
        {
            if (go == null || go.IsPrefab) return;
            var all = go.GetComponentsInChildren<Behaviour>(true);
            foreach (var behaviour in all.Where(b => b.gameObject.activeInHierarchy)) Awake(behaviour);
            foreach (var behaviour in all)
            {
                var now = behaviour.isActiveAndEnabled && !behaviour.Destroyed;
                var was = before.Contains(behaviour);
                if (now && !was) Call(behaviour, "OnEnable", null);
                if (!now && was)
                {
                    Call(behaviour, "OnDisable", null);
                    if (!behaviour.gameObject.activeInHierarchy) StopCoroutines(behaviour);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour, bool wasActive)
        {
            if (behaviour.gameObject == null || behaviour.gameObject.IsPrefab) return;
            if (behaviour.gameObject.activeInHierarchy) Awake(behaviour);
            if (behaviour.isActiveAndEnabled && !wasActive) Call(behaviour, "OnEnable", null);
            if (!behaviour.isActiveAndEnabled && wasActive) Call(behaviour, "OnDisable", null);
        }

        /// <summary>Calls the message on the behaviour if its class (or a base) declares it.</summary>
        internal static object Call(Behaviour behaviour, string message, object[] args, bool start = false)
        {
            var method = Find(behaviour.GetType(), message);
            if (method == null) return null;
            try
            {
                var parameters = method.GetParameters();
                var result = method.Invoke(behaviour, parameters.Length == 0 ? null : args ?? new object[parameters.Length]);
                if (start && result is IEnumerator routine && behaviour is MonoBehaviour mono) StartCoroutine(mono, routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            if (Methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            return Methods[(type, name)] = found;
        }

        /// <summary>Sends a message to every live behaviour (OnApplicationQuit, OnApplicationPause).</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var behaviour in Live()) Call(behaviour, message, args);
        }

        internal static void MarkDestroyed(Object obj)
        {
            if (!DestroyQueue.Contains(obj)) DestroyQueue.Add(obj);
        }

        private static void FlushDestroyed()
        {
            while (DestroyQueue.Count > 0)
            {
                var obj = DestroyQueue[0];
                DestroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var before = ActiveBehaviours(go).ToList();
                foreach (var child in go.transform.Children.ToList()) DestroyNow(child.gameObject);
                foreach (var behaviour in go.Components.OfType<Behaviour>().ToList())
                {
                    if (before.Contains(behaviour)) Call(behaviour, "OnDisable", null);
                    if (Awoken.Contains(behaviour)) Call(behaviour, "OnDestroy", null);
                    Forget(behaviour);
                }
                go.transform.parent?.Children.Remove(go.transform);
                foreach (var component in go.Components) component.Destroyed = true;
                go.Destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                if (component is Behaviour behaviour)
                {
                    if (behaviour.isActiveAndEnabled) Call(behaviour, "OnDisable", null);
                    if (Awoken.Contains(behaviour)) Call(behaviour, "OnDestroy", null);
                    Forget(behaviour);
                }
                component.gameObject.Components.Remove(component);
                component.Destroyed = true;
            }
            else
            {
                // A Transform also lands here and is only marked destroyed, silently; Unity
                // refuses to destroy a Transform component and logs an error instead.
                obj.Destroyed = true;
            }
        }

        private static void Forget(Behaviour behaviour)
        {
            Awoken.Remove(behaviour);
            Started.Remove(behaviour);
            StopCoroutines(behaviour);
            CancelInvoke(behaviour, null);
        }

        /// <summary>Scene change: destroys what was not kept with DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (var go in Objects.Where(g => !g.IsPrefab && g.transform.parent == null && !g.KeepOnLoad).ToList())
                DestroyNow(go);
        }

        /// <summary>Makes an object outside the scene, as a prefab asset is.</summary>
        public static T MakePrefab<T>(Func<T> make)
        {
            var was = MakingPrefab;
            MakingPrefab = true;
            try { return make(); }
            finally { MakingPrefab = was; }
        }

        // Instantiate: copies the hierarchy and its components; references inside the copied hierarchy are pointed at the copies.
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = original.MemberwiseCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var cloneGo = CopyTree(sourceGo, map);
            foreach (var pair in map.ToList())
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            cloneGo.name = sourceGo.name + "(Clone)";
            var t = cloneGo.transform;
            t.SetParent(parent, worldPositionStays && parent != null && position == null);
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;
            if (!MakingPrefab)
            {
                foreach (var go in map.Values.OfType<GameObject>()) go.IsPrefab = false;
                ActivationChanged(cloneGo, new List<Behaviour>());
            }
            return original is GameObject ? cloneGo : map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = MakePrefab(() => new GameObject(source.name));
            copy.Components.Clear();
            map[source] = copy;
            foreach (var component in source.Components)
            {
                var cloned = CopyComponent(component);
                cloned.Destroyed = false;
                copy.AddInternal(cloned);
                map[component] = cloned;
            }
            var t = copy.transform;
            t.ParentRef = null;
            t.Children = new List<Transform>();
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.ActiveSelf = source.activeSelf;
            foreach (var child in source.transform.Children)
            {
                var ct = CopyTree(child.gameObject, map).transform;
                ct.ParentRef = t;
                t.Children.Add(ct);
            }
            return copy;
        }

        /// <summary>
        /// The engine's own components copy their state; the game's are made anew (so their field initializers
        /// run) and get a deep copy of their serialized fields, as Unity does.
        /// </summary>
        private static Component CopyComponent(Component component)
        {
            var type = component.GetType();
            if (type.Assembly == typeof(Engine).Assembly) return (Component)component.MemberwiseCopy();
            var copy = (Component)Activator.CreateInstance(type, true);
            for (var t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(field)) field.SetValue(copy, DeepCopy(field.GetValue(component)));
            return copy;
        }

        private static bool Serialized(FieldInfo field) =>
            (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsNotSerialized && !field.IsInitOnly;

        private static object DeepCopy(object value)
        {
            switch (value)
            {
                case null: return null;
                case Object _: return value;
                case string _: return value;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (var i = 0; i < arrayCopy.Length; i++) arrayCopy.SetValue(DeepCopy(array.GetValue(i)), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(DeepCopy(item));
                    return listCopy;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            // Unity's serializer makes a class that has no parameterless constructor without calling one.
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, Serialized(field) || type.IsValueType ? DeepCopy(field.GetValue(value)) : field.GetValue(copy));
            return copy;
        }

        /// <summary>
        /// References to the original hierarchy point at the copies, in the copy's fields and in the serialized class
        /// instances a game component's copy holds (made anew by DeepCopy).
        /// </summary>
        private static void Remap(object component, Dictionary<Object, Object> map)
        {
            for (var type = component.GetType(); type != null && type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(component);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) field.SetValue(component, mapped);
                    else if (value is Events.UnityEventBase wired) wired.RemapPersistent(target => map.TryGetValue(target, out var m) ? m : target);
                    else if (value != null && !(value is Object) && !(value is IList) && value.GetType().IsClass
                             && value.GetType().Assembly != typeof(Engine).Assembly && value.GetType().Assembly != typeof(object).Assembly
                             && value.GetType().IsDefined(typeof(SerializableAttribute), false) && Serialized(field))
                        Remap(value, map);
                    else if (value is IList list)
                    {
                        if (field.FieldType.IsArray && typeof(Object).IsAssignableFrom(field.FieldType.GetElementType()))
                        {
                            var copy = (Array)((Array)value).Clone();
                            for (var i = 0; i < copy.Length; i++)
                                if (copy.GetValue(i) is Object item && map.TryGetValue(item, out var m)) copy.SetValue(m, i);
                            field.SetValue(component, copy);
                        }
                        else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)
                                 && typeof(Object).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
                        {
                            var copy = (IList)Activator.CreateInstance(field.FieldType);
                            foreach (var item in list) copy.Add(item is Object io && map.TryGetValue(io, out var m) ? m : item);
                            field.SetValue(component, copy);
                        }
                    }
                }
            }
        }

        // Coroutines
        private class Routine
        {
            public MonoBehaviour Owner;
            public Coroutine Handle;
            public IEnumerator Root;
            public string Method;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public object Waiting;
            public float WaitUntil;
            public bool EndOfFrame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method = null)
        {
            if (routine == null) return null;
            var r = new Routine { Owner = owner, Handle = new Coroutine(), Root = routine, Method = method };
            r.Stack.Push(routine);
            Routines.Add(r);
            Step(r);
            return r.Handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine handle, IEnumerator routine)
        {
            foreach (var r in Routines.Where(r => r.Owner == owner && (r.Handle == handle && handle != null || r.Root == routine && routine != null)).ToList())
                Finish(r);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string method)
        {
            foreach (var r in Routines.Where(r => r.Owner == owner && r.Method == method).ToList()) Finish(r);
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            foreach (var r in Routines.Where(r => r.Owner == owner).ToList()) Finish(r);
        }

        private static void Finish(Routine r)
        {
            Routines.Remove(r);
            r.Handle.Done = true;
        }

        private static void StepRoutines(bool endOfFrame)
        {
            foreach (var r in Routines.ToList())
            {
                if (!Routines.Contains(r) || r.EndOfFrame != endOfFrame) continue;
                if (!r.Owner || !r.Owner.gameObject.activeInHierarchy) { Finish(r); continue; }
                if (Ready(r)) Step(r);
            }
        }

        private static bool Ready(Routine r)
        {
            switch (r.Waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= r.WaitUntil;
                case Coroutine other: return other.Done;
                case AsyncOperation operation: return operation.isDone;
                // WaitForFixedUpdate falls here, so the routine resumes after the next frame's
                // Updates, like a yield of null; Unity resumes it right after the fixed steps.
                default: return true;
            }
        }

        private static void Step(Routine r)
        {
            r.Waiting = null;
            r.EndOfFrame = false;
            while (r.Stack.Count > 0)
            {
                var top = r.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(r);
                    return;
                }
                if (!Routines.Contains(r)) return;
                if (!moved)
                {
                    r.Stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    r.Stack.Push(nested);
                    continue;
                }
                r.Waiting = current;
                if (current is WaitForSeconds seconds) r.WaitUntil = Time.time + seconds.Seconds;
                if (current is WaitForEndOfFrame) r.EndOfFrame = true;
                return;
            }
            Finish(r);
        }

        // Invoke and InvokeRepeating
        private class Timer
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat = -1f;
            public Action Action;
            public int Frame = -1;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat) =>
            Timers.Add(new Timer { Owner = owner, Method = method, Time = Time.time + time, Repeat = repeat });

        internal static void CancelInvoke(Behaviour owner, string method) =>
            Timers.RemoveAll(t => t.Owner == owner && (method == null || t.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            Timers.Any(t => t.Owner == owner && (method == null || t.Method == method));

        private static void RunTimers()
        {
            foreach (var timer in Timers.Where(t => t.Time <= Time.time && t.Frame < FrameCount).ToList())
            {
                if (!Timers.Contains(timer)) continue;
                if (timer.Action != null)
                {
                    Timers.Remove(timer);
                    timer.Action();
                    continue;
                }
                if (!timer.Owner) { Timers.Remove(timer); continue; }
                if (timer.Repeat > 0) timer.Time += timer.Repeat;
                else Timers.Remove(timer);
                if (timer.Owner.isActiveAndEnabled || timer.Repeat <= 0) Call(timer.Owner, timer.Method, null);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private volatile bool _isDone;
        public bool isDone => _isDone;
        private Action<AsyncOperation> _completed;
        /// <summary>
        /// Progress goes straight from 0 to 1 here; Unity reports values in between while an
        /// operation runs.
        /// </summary>
        public float progress => _isDone ? 1f : 0f;

        /// <summary>A handler added once the operation is done is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (_isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }

        /// <summary>Ends the operation (from any thread); completed is raised on the frame loop.</summary>
        protected internal void Complete()
        {
            _isDone = true;
            Engine.Post(() => _completed?.Invoke(this));
        }
    }
}
