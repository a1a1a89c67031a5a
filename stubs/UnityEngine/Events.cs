// Stands in for the Unity engine (UnityEngine.Events): written from the game's calls; events keep runtime listeners and invoke them in order.
using System;
using System.Collections.Generic;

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
            foreach (var listener in Snapshot()) ((UnityAction<T0, T1>)listener)(arg0, arg1);
        }
    }
}
