// Stands in for Unity's part of the start: the scenes the game's build holds (the boot scene with Bootstrapper, the
// "Start" scene with Boot and App) filled in as Unity deserializes them, the game's server stand-in on loopback and
// the battle plug-in in the Photon stand-in, and the frames, until Application.Quit, the frame count or what the
// build does not hold (a scene, a prefab's part, art) stops the run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using DrataVia;
using InProcessPhoton;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Warship.Models.Builders;
using Warship.Runtime.Entity;
using Warship.Runtime.Utils;
using Object = UnityEngine.Object;
using Stopwatch = System.Diagnostics.Stopwatch;

public static partial class Host
{
    /// <summary>The accept button of the terms panel, which the host clicks as a user would.</summary>
    public static Button AcceptTerms;

    /// <summary>How many times the terms were shown.</summary>
    public static int TermsAsked;

    /// <summary>The scene the build does not hold, and the last exception: what stopped the run.</summary>
    public static string Missing, Failed;

    public static int Main(string[] args)
    {
        // The server's accounts beside the game's settings, so a relaunch signs the same player in.
        using (var server = new GameServer.GameServer(0, Application.persistentDataPath).Start())
        {
            Start(server);
            Run(args.Length > 0 ? int.Parse(args[0]) : int.MaxValue, true);
        }
        return 0;
    }

    /// <summary>Registers the scenes, plugs the battle in and loads the boot scene.</summary>
    public static void Start(GameServer.GameServer server)
    {
        Missing = Failed = null;
        // The build's version, as its player settings hold it: the server's current revision.
        Application.version = "1.0.1";
        Application.logMessageReceived -= Log;
        Application.logMessageReceived += Log;
        // The game's rules on the server's side: a player's ships from its document on the server's copy, the bots as the
        // game draws a mode's fleet (the static data's one map: the rooms' maps are the build's scenes), the hits and
        // flights of the game's world (ActionController.Hit, Shoot), and each player's actor on the server's copy.
        PhotonServer.Instance.PluginFactory = room => new BattlePlugin(
            token => server.ReadBattlePlayer(token, player => player.Player.Ships.Keys.Select(id => (id, ship: BattleEntityBuilder.MakeShipEntity(player, id)))
                .Where(s => s.ship != null).ToDictionary(s => s.id, s => s.ship)),
            mode => BattleEntityBuilder.MakeBattleData(null, App.Backend.Maps.Keys.First(), mode).Fleet.SelectMany(ships => ships).Select(ship => ship.Ship).ToList(),
            type => (App.Backend.GetConsumable(type).Amount, App.Backend.GetConsumable(type).Duration),
            (ship, ammo, part, distance) => new PlayerEntity(ship).GetDamage(ammo, App.Backend.CannonballTypes.GetMainRatio(ammo, part) * App.Backend.CannonballTypes.GetDistanceRatio(ammo, ship, distance)),
            (ammo, ship) => App.Backend.CannonballTypes.GetTtl(ammo, ship),
            server.MakeBattleActor);
        var localization = Resources.Load<TextAsset>("localization");
        Resources.PlaceholderMade = Placeholder;

        SceneManager.Register("Boot", () =>
        {
            var go = new GameObject("Bootstrapper");
            go.SetActive(false);
            var bootstrapper = Fill(go.AddComponent<Bootstrapper>());
            Set(bootstrapper, "localizationText", localization);
            bootstrapper.serverType = ServerType.Local;
            // The splash's canvas, which Bootstrapper drops once the Start scene is loaded.
            ((Component)Get(bootstrapper, "_splash")).gameObject.AddComponent<Canvas>();
            ((GameObject)Get(bootstrapper, "PanelPermissions")).SetActive(false);
            ((GameObject)Get(bootstrapper, "PanelNotGranted")).SetActive(false);
            ((Component)Get(bootstrapper, "requestGDPR")).gameObject.SetActive(false);
            AcceptTerms = (Button)Get(Get(bootstrapper, "requestGDPR"), "acceptButton");
            go.SetActive(true);
        });
        SceneManager.Register("Start", () =>
        {
            var go = new GameObject("Boot");
            go.SetActive(false);
            go.AddComponent<Boot>();
            var app = Fill(go.AddComponent<App>());
            app.mixer = Mixer();
            Set(app, "localization", localization);
            Set(app, "androidSettings", new AppSettings
            {
                servers = new List<ServerConfig> { new ServerConfig { serverType = ServerType.Local, serversParams = new List<ServerParams> { new ServerParams { backend = server.Url, photon = "127.0.0.1" } } } }
            });
            go.SetActive(true);
        });
        // The menu's map: the bay, with the slots its code places the ship and the camera in, and its two waters.
        SceneManager.Register("Map_Bay_001", () => Widget(typeof(WaterChooser), Fill(new GameObject("Map_Bay_001").AddComponent<MapMenu>()).transform, "water", 0));
        foreach (var map in Enum.GetNames(typeof(MapsBattle)).Where(m => m != nameof(MapsBattle.Count)))
            SceneManager.Register(map, () => BattleMap(map));
        SceneManager.LoadScene("Boot");
    }

    /// <summary>The Start scene's audio mixer, with the groups the game's sounds go to.</summary>
    public static AudioMixer Mixer()
    {
        var mixer = new AudioMixer();
        foreach (var group in new[] { "UI", "Ambient", "Battle" }) mixer.AddGroup(group);
        return mixer;
    }

    /// <summary>
    /// Runs frames (in real time when paced) until Quit, the count or a scene the build does not hold; says where the run
    /// ended when something the build does not hold (the last exception, or the scene) stopped it.
    /// </summary>
    public static void Run(int frames, bool paced)
    {
        var clock = Stopwatch.StartNew();
        for (var i = 0; i < frames && !Application.QuitRequested && Missing == null; i++)
        {
            Frame();
            var ahead = (i + 1) * Engine.FrameTime - clock.Elapsed.TotalSeconds;
            if (paced && ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
        if ((Missing ?? Failed) != null) Debug.Log("the run ends here: " + (Missing ?? Failed));
    }

    /// <summary>One frame; the terms, when shown, are accepted as a user would, with their accept button.</summary>
    public static void Frame()
    {
        try { Engine.Frame(); }
        catch (Exception e) { Debug.LogException(e); }
        if (!AcceptTerms || !AcceptTerms.gameObject.activeInHierarchy) return;
        TermsAsked++;
        AcceptTerms.OnPointerClick(null);
    }

    /// <summary>Keeps the last exception (its message and first line in the game's code) and a scene the registry does not hold.</summary>
    static void Log(string text, string stack, LogType type)
    {
        if (type == LogType.Exception)
            Failed = string.Join(" ", text.Split('\n').Select(l => l.Trim()).Where(l => !l.StartsWith("at System.")).Take(2));
        if (text.Contains("scene registry")) Missing = text;
    }

    /// <summary>Prefabs are not shipped: each is a blank placeholder holding the blank widgets its fields name.</summary>
    public static void Placeholder(Component component)
    {
        Fill(component);
        foreach (var held in Holds(component.GetType(), null)) Fill(component.gameObject.AddComponent(held));
        Content(component);
    }

    /// <summary>
    /// As a scene holds them: every serialized widget field the scene leaves empty gets a child object of its type,
    /// filled in the same way, and so do the fields of the serialized classes it holds.
    /// </summary>
    public static T Fill<T>(T component, int depth = 0) where T : Component
    {
        Fill(component, component.transform, depth);
        return component;
    }

    static void Fill(object target, Transform parent, int depth)
    {
        for (var type = target.GetType(); depth <= 3 && type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var kind = field.FieldType;
                var value = field.GetValue(target);
                // A widget of an abstract engine class (a Graphic) is one of its kinds.
                if (kind.IsAbstract && kind.Assembly == typeof(Component).Assembly) kind = kind.Assembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(kind) && !t.IsAbstract) ?? kind;
                if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || value as Object || kind.IsAbstract) continue;
                if (value != null && !(value is Object) && kind.IsClass && kind.IsSerializable && !kind.IsGenericType && kind != typeof(string))
                    Fill(value, parent, depth);
                if (kind.IsSubclassOf(typeof(ScriptableObject)))
                {
                    // An asset, with the prefabs it holds.
                    var asset = ScriptableObject.CreateInstance(kind);
                    Fill(asset, parent, depth + 1);
                    field.SetValue(target, asset);
                }
                if (Counts.TryGetValue((target.GetType(), field.Name), out var count))
                    field.SetValue(target, Widgets(kind, count, parent, field.Name, depth));
                if (kind != typeof(GameObject) && !kind.IsSubclassOf(typeof(Component))) continue;
                field.SetValue(target, Widget(kind, parent, field.Name, depth, Holds(target.GetType(), field.Name)));
            }
    }

    /// <summary>A blank child object of the widget's type, with what it holds, filled before it wakes, as a scene's objects are.</summary>
    static object Widget(Type kind, Transform parent, string name, int depth, params Type[] held)
    {
        // Under a UI object, a child is a UI object too.
        var child = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        child.SetActive(false);
        child.transform.SetParent(parent, false);
        var widget = kind == typeof(GameObject) ? child : kind == typeof(Transform) ? child.transform : (object)Fill(child.AddComponent(kind), depth + 1);
        foreach (var other in held.Concat(Holds(kind, null))) Fill(child.AddComponent(other), depth + 1);
        // A widget of a class holds what a placeholder of that class holds.
        if (widget is Component component && !(widget is Transform)) Content(component);
        child.SetActive(true);
        return widget;
    }

    /// <summary>A list or array of as many blank widgets as the code indexes.</summary>
    static object Widgets(Type list, int count, Transform parent, string name, int depth)
    {
        var element = list.IsArray ? list.GetElementType() : list.GetGenericArguments()[0];
        var items = Array.CreateInstance(element, count);
        for (var i = 0; i < count; i++) items.SetValue(Widget(element, parent, name + i, depth), i);
        return list.IsArray ? items : Activator.CreateInstance(list, items);
    }

    static FieldInfo Field(object target, string name)
    {
        // A base class's private field too, as the inspector shows it.
        for (var type = target.GetType(); ; type = type.BaseType)
            if (type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo field) return field;
    }

    /// <summary>A serialized or private field of an object, as the inspector reaches it.</summary>
    public static object Get(object target, string name) => Field(target, name).GetValue(target);

    public static void Set(object target, string name, object value) => Field(target, name).SetValue(target, value);
}
