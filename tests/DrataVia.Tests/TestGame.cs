using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DrataVia;
using UnityEngine;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The game as the host places it, for the tests of the jobs that run through App.
    /// </summary>
    public static class TestGame
    {
        /// <summary>
        /// What the inspector holds: every empty serialized widget of the component gets a child holding it.
        /// </summary>
        public static T Wire<T>(T component, bool prefab = false, int depth = 2) where T : Component
        {
            for (var type = component.GetType(); type.Assembly == typeof(App).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                             .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(component) == null))
                {
                    var widget = field.FieldType;
                    if (widget != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(widget) || widget.IsAbstract || depth == 0)) continue;
                    var child = prefab ? Engine.MakePrefab(() => new GameObject(field.Name)) : new GameObject(field.Name);
                    child.SetActive(false);
                    child.transform.SetParent(component.transform, false);
                    if (widget == typeof(GameObject)) field.SetValue(component, child);
                    else if (typeof(Transform).IsAssignableFrom(widget)) field.SetValue(component, widget == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child.transform);
                    else field.SetValue(component, Wire(prefab ? Engine.MakePrefab(() => child.AddComponent(widget)) : child.AddComponent(widget), prefab, depth - 1));
                    child.SetActive(true);
                }
            return component;
        }

        /// <summary>
        /// The boot scene's Bootstrapper and the object holding Boot and App as the start scene places them, UIRoot in App's
        /// inspector field; App.Init builds App's services, InitImpl the rest; Backend signs in to the server's stand-in.
        /// </summary>
        public static void StartApp(GameServer.GameServer server, Action prefabs = null)
        {
            App.BackendServer = server.Url;
            var text = Resources.Load<TextAsset>("localization");
            var bootstrapper = new GameObject("Bootstrapper");
            bootstrapper.SetActive(false);
            var loader = Wire(bootstrapper.AddComponent<Bootstrapper>());
            loader.loc = bootstrapper.AddComponent<Localization>();
            typeof(Bootstrapper).GetField("localizationText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loader, text);
            bootstrapper.SetActive(true);
            var boot = new GameObject("Boot");
            boot.SetActive(false);
            boot.AddComponent<Boot>();
            var app = boot.AddComponent<App>();
            app.mixer = new UnityEngine.Audio.AudioMixer();
            app.mixer.AddGroup("UI");
            var ui = new GameObject("UIRoot").AddComponent<UIRoot>();
            ui.transform.SetParent(boot.transform, false);
            Wire(ui);
            foreach (var (field, value) in new (string, object)[] { ("uiRoot", ui), ("localization", text), ("androidSettings", new AppSettings { servers = new List<ServerConfig>() }) })
                typeof(App).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, value);
            prefabs?.Invoke();
            boot.SetActive(true);
            Engine.Frame();
            Engine.Frame();
            var initialized = false;
            App.Backend.Initialized += (s, e) => initialized = true;
            App.Backend.Initialize();
            Pump(() => initialized, "Backend did not start");
        }

        /// <summary>
        /// Runs frames until done, for 20 seconds at most.
        /// </summary>
        public static void Pump(Func<bool> done, string what)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), what);
                Engine.Frame();
                System.Threading.Thread.Sleep(5);
            }
        }
    }
}
