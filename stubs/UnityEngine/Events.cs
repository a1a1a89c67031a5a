// Stands in for the Unity engine (UnityEngine.Events): written from the game's calls; events keep the calls a scene or prefab wires and
// runtime listeners, and invoke them in that order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Runtime listeners in the order they were added. Invoke calls those present when it starts, so a listener may add
    /// or remove listeners (itself included) while the event runs; an exception in a listener goes to the caller.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _listeners = new List<Delegate>();

        /// <summary>The calls a scene or prefab wires: a method of one of its objects, by name.</summary>
        private List<(Object Target, string Method)> _persistent = new List<(Object, string)>();

        /// <summary>Wires the event to a method of an object, as the inspector does; a copy keeps it, pointed at the copy.</summary>
        public void AddPersistentListener(Object target, string method) => _persistent.Add((target, method));

        /// <summary>A new event of the same kind holding the persistent calls only, as Instantiate gives a copy.</summary>
        internal T CopyPersistent<T>() where T : UnityEventBase, new()
        {
            var copy = new T();
            copy._persistent.AddRange(_persistent);
            return copy;
        }

        /// <summary>Points the persistent calls at the copies of their targets.</summary>
        internal void RemapPersistent(Func<Object, Object> map)
        {
            for (var i = 0; i < _persistent.Count; i++) _persistent[i] = (map(_persistent[i].Target), _persistent[i].Method);
        }

        /// <summary>The persistent calls first, with the event's arguments where the method takes them, as Unity runs them.</summary>
        protected void InvokePersistent(params object[] args)
        {
            foreach (var (target, method) in _persistent.ToArray())
            {
                var info = target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .First(m => m.Name == method && (m.GetParameters().Length == args.Length || m.GetParameters().Length == 0));
                info.Invoke(target, info.GetParameters().Length == 0 ? null : args);
            }
        }

        private List<Delegate> Listeners => _listeners ?? (_listeners = new List<Delegate>());

        protected void AddDelegate(Delegate listener)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            Listeners.Add(listener);
        }

        /// <summary>Removes every registration of the listener (same method on the same target).</summary>
        protected void RemoveDelegate(Delegate listener)
        {
            if (listener != null) Listeners.RemoveAll(d => d.Equals(listener));
        }

        public void RemoveAllListeners() => Listeners.Clear();

        protected Delegate[] Snapshot() => Listeners.Count == 0 ? Array.Empty<Delegate>() : Listeners.ToArray();

        public override string ToString() => $"{base.ToString()} ({Listeners.Count} listeners)";
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (var listener in Snapshot()) ((UnityAction)listener)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var listener in Snapshot()) ((UnityAction<T0>)listener)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (var listener in Snapshot()) ((UnityAction<T0, T1>)listener)(arg0, arg1);
        }
    }
}
