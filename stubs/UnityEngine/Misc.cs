// Stands in for the rest of the Unity engine the game calls (UnityException, Ping, AndroidJavaObject, Social, AssetBundle, ...): these hold their values and do nothing.
using System;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>An ICMP echo to an address, sent when made; time is the round trip in milliseconds once a reply came, else -1.</summary>
    public sealed class Ping
    {
        private volatile int _time = -1;

        public Ping(string address)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (var ping = new System.Net.NetworkInformation.Ping())
                    {
                        var reply = await ping.SendPingAsync(address, 5000);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) _time = (int)reply.RoundtripTime;
                    }
                }
                catch (Exception) { }
            });
        }

        public int time => _time;
    }

    /// <summary>
    /// A Java object on Android. There is no Java here: calls do nothing and give the default value, or a blank
    /// AndroidJavaObject where one is asked for.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject() { }

        protected static T Nothing<T>() =>
            typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject() : default(T);

        public T Call<T>(string methodName, params object[] args) => Nothing<T>();
        public void Call(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName) => Nothing<T>();
        public T CallStatic<T>(string methodName, params object[] args) => Nothing<T>();
    }

    /// <summary>The platform's sign-in. None is active here: the local user is not authenticated and signing in fails.</summary>
    public static class Social
    {
        public static ILocalUser localUser { get; } = new NoLocalUser();

        private sealed class NoLocalUser : ILocalUser
        {
            public bool authenticated => false;
            public string id => "";
            public string userName => "";

            // Sign-in answers later, as a real platform does: on the next frame.
            public void Authenticate(Action<bool> callback) => Engine.Post(() => callback?.Invoke(false));
            public void Authenticate(Action<bool, string> callback) => Engine.Post(() => callback?.Invoke(false, "No social platform is active."));
        }
    }

    /// <summary>A bundle of assets downloaded apart from the game. None is shipped: it holds nothing.</summary>
    public class AssetBundle : Object
    {
        public Object LoadAsset(string name, Type type) => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
    }
}

namespace UnityEngine.Assertions
{
    // The game imports this namespace (ViewData) but calls nothing in it; Assert is here so that the import resolves.
    public static class Assert { }
}

namespace UnityEngine.Scripting
{
    /// <summary>Marks code the build must not strip: a marker only.</summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute { }
}
