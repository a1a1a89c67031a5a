// Stands in for the Unity engine (Resources, TextAsset, SceneManager, JsonUtility): written from the game's calls.
// Resources load from the game's Resources folder; scenes come from a registry that the host fills.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        /// <summary>
        /// Unity gives the file's raw bytes; here they are the text re-encoded as UTF-8, so a
        /// binary file does not come back as it was stored.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        /// <summary>The game's Resources folder: DRATAVIA_RESOURCES, else 001_DrataVia/Resources above the program.</summary>
        public static string Root { get; set; } = Environment.GetEnvironmentVariable("DRATAVIA_RESOURCES") ?? FindRoot();

        private static string FindRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var candidate = Path.Combine(dir.FullName, "001_DrataVia", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        /// <summary>The host's part in a placeholder prefab: it may give it the blank widgets a prefab holds.</summary>
        public static Action<Component> PlaceholderMade;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>
        /// Text and data files load as TextAsset or ScriptableObject (JSON); a prefab or art that has no asset loads as a
        /// blank placeholder (a prefab GameObject holding a fresh component of the type asked for).
        /// </summary>
        public static Object Load(string path, Type type)
        {
            var key = type.FullName + ":" + path;
            if (Loaded.TryGetValue(key, out var cached) && cached) return cached;
            var file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").FirstOrDefault()
                : null;
            Object asset = null;
            // With a file present, a request for Object always gives a TextAsset here, whatever
            // the file holds, where Unity gives the asset in its own type.
            if (file != null && (type == typeof(TextAsset) || type == typeof(Object)))
                asset = new TextAsset(File.ReadAllText(file));
            else if (file != null && typeof(ScriptableObject).IsAssignableFrom(type))
                asset = JsonUtility.FromJson(File.ReadAllText(file), type) as Object;
            else if (type == typeof(GameObject))
                asset = Engine.MakePrefab(() =>
                {
                    var placeholder = new GameObject(Path.GetFileName(path));
                    PlaceholderMade?.Invoke(placeholder.transform);
                    return placeholder;
                });
            else if (typeof(Component).IsAssignableFrom(type))
                asset = Engine.MakePrefab(() =>
                {
                    var placeholder = new GameObject(Path.GetFileName(path), typeof(RectTransform)).AddComponent(Named(type, Path.GetFileName(path)));
                    PlaceholderMade?.Invoke(placeholder);
                    return placeholder;
                });
            else if (file == null && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset) && type != typeof(Object))
                asset = (Object)Activator.CreateInstance(type, true);
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                Loaded[key] = asset;
            }
            return asset;
        }

        /// <summary>A prefab asked for as a base class holds the subclass it is named after ("Ship" as a PhotonObj).</summary>
        private static Type Named(Type type, string name) =>
            type.Assembly.GetTypes().FirstOrDefault(t => t.Name == name && t.IsSubclassOf(type)) ?? type;

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is complete at once and the Loaded cache keeps every asset, where
            // Unity unloads unreferenced assets in the background.
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        public static void UnloadAsset(Object asset)
        {
            foreach (var key in Loaded.Where(p => p.Value == asset).Select(p => p.Key).ToList()) Loaded.Remove(key);
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsContractResolver()
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            // Unity's FromJson rejects types derived from UnityEngine.Object and needs
            // FromJsonOverwrite for them; this stub instead builds and fills a new
            // ScriptableObject.
            var obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            JsonConvert.PopulateObject(json, obj, Settings);
            return obj;
        }

        /// <summary>As Unity serializes: public fields and [SerializeField] private fields, no properties.</summary>
        private class FieldsContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<System.Reflection.MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    members.AddRange(t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                                 System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true)));
                return members;
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Scenes are built by what the host registers under their names; a load happens on the next frame.</summary>
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Registry = new Dictionary<string, Action>();
        private static readonly List<string> Order = new List<string>();
        private static readonly List<(string Name, LoadSceneMode Mode, AsyncOperation Operation)> Pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static Scene _active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void Register(string name, Action build)
        {
            if (!Registry.ContainsKey(name)) Order.Add(name);
            Registry[name] = build;
        }

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(Order[sceneBuildIndex]);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            Pending.Add((sceneName, mode, operation));
            return operation;
        }

        internal static void RunPending()
        {
            var pending = Pending.ToList();
            Pending.Clear();
            foreach (var (name, mode, operation) in pending)
            {
                if (!Registry.TryGetValue(name, out var build))
                {
                    Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the scene registry.");
                    continue;
                }
                if (mode == LoadSceneMode.Single) Engine.UnloadScene();
                var scene = new Scene { name = name };
                if (mode == LoadSceneMode.Single)
                {
                    _active = scene;
                    Time.LevelLoadTime = Time.time;
                }
                build();
                operation.Complete();
                sceneLoaded?.Invoke(scene, mode);
            }
        }
    }
}
