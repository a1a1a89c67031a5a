// The content of the prefabs and art that are not shipped, in one place for the start and the tests: each placeholder
// holds, blank, just what the game's code looks up or binds on it; the names come from the static data that the
// server's stand-in ships. No art is drawn: sprites, textures and clips are blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrataVia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public static partial class Host
{
    static readonly JObject StaticData = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "static_data.json")));

    /// <summary>The ship templates, the guns and the named kinds (money, consumables, ammo, chests) the static data gives.</summary>
    static IEnumerable<string> Templates => StaticData["ships"].Select(s => (string)s["template"]);
    static IEnumerable<string> Guns => StaticData["ships"].SelectMany(s => new[] { s["main"], s["support"] })
        .OfType<JObject>().SelectMany(g => g.Properties().Select(p => p.Name)).Where(n => n.StartsWith("ft")).Distinct();
    static IEnumerable<string> Kinds => new[] { "gold", "silver", "point", "premium" }
        .Concat(((JObject)StaticData["player"]["consumables"]).Properties().Select(p => p.Name))
        .Concat(((JObject)StaticData["player"]["ammo"]).Properties().Select(p => p.Name));

    /// <summary>What a placeholder prefab holds, by its class.</summary>
    static void Content(Component component)
    {
        switch (component)
        {
            case ViewData view:
                // The size of the flags' sheet, which the inspector holds beside the sheet.
                Set(view, "nativeTextureSize", new Vector2(2048, 2048));
                Set(view, "shipsHD", new SpriteAtlas());
                // ViewData.RankIcon: six rank sprites.
                Set(view, "ranks", Enumerable.Range(0, 6).Select(_ => new Sprite()).ToList());
                // A flag for each country a ship comes from, in OriginCountry's order.
                Set(view, "NationFlagsPortUI", Enum.GetValues(typeof(ShipNationsData.OriginCountry)).Cast<object>().Select(_ => new Sprite()).ToList());
                Set(view, "ships", Templates.Select(t => Serialized<ShipViewData>(("name", t))).ToList());
                view.shipsMenu = Templates.Select(t => Resources.Load<ShipMenuView>(t + "_Menu").gameObject).ToList();
                view.shipsBattle = Templates.Select(t => Resources.Load<ShipView>(t).gameObject).ToList();
                Set(view, "guns", Guns.Select(g => Serialized<GunViewData>(("name", g), ("icon", new Sprite()), ("view", Resources.Load<GunView>(g)))).ToList());
                Set(view, "shipTypes", Enum.GetValues(typeof(Warship.PhotonPlugin.Common.ShipCategory)).Cast<object>()
                    .Select(_ => new ShipTypeIcon { left = new Sprite(), right = new Sprite(), up = new Sprite() }).ToList());
                Set(view, "namedIcons", Kinds.Select(k => new NamedIcon { name = k, icon = new Sprite() }).ToList());
                Set(view, "chestUIStates", ((JObject)StaticData["chests"]).Properties()
                    .Select(c => new ChestUIStates { name = "chest_" + c.Name, icon = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() } }).ToList());
                break;
            case UnityCamera camera:
                // The camera that Boot places in each map's slot is the main camera.
                camera.gameObject.tag = "MainCamera";
                break;
            case ShipMenuView ship:
                // The sails, whose first material's texture is the default skin, and the flag.
                foreach (var part in new[] { ship.lods, ship.flags })
                    ((Renderer)Widget(typeof(SkinnedMeshRenderer), part, part.name, 0)).sharedMaterial = new Material(Shader.Find("Standard"));
                break;
            case Ship ship:
                // The ship's hull capsule, its support guns and the collider that its hits come through.
                foreach (var part in new[] { typeof(CapsuleCollider), typeof(ShipSupportWeapon), typeof(ShipCollider) })
                    ship.gameObject.AddComponent(part);
                break;
            case ShipView ship:
                // The view's capsule, and a level of detail holding the hull, whose material the sails' skins start from.
                Widget(typeof(CapsuleCollider), ship.transform, "capsule", 0);
                var lod = (Transform)Widget(typeof(Transform), ship.lods, "LOD0", 0);
                ((Renderer)Widget(typeof(MeshRenderer), lod, "hull", 0)).sharedMaterial = new Material(Shader.Find("Standard"));
                break;
            case Transform prefab when prefab.name == "BotNavAgent":
                // A bot's navigation agent.
                prefab.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
                break;
            case UIPlayerStats stats:
                // The name's field ends its edit in UpdateName.
                ((Text)Get(stats, "textName")).GetComponent<InputField>().onEndEdit.AddListener(stats.UpdateName);
                break;
            case UIChestView chest:
                // The chest's animator is on the view; its fast opening's clip starts the spin.
                var animator = chest.gameObject.AddComponent<Animator>();
                animator.events[Animator.StringToHash("OpenChestFast")] = "StartSpinAnimationEvent";
                Set(chest, "_animator", animator);
                break;
            case UIBank bank:
                // The gold tab's free gold for an ad and its gold pack; the items tab's goods, each naming its order.
                Widget(typeof(FreeGoldInBank), bank.panelGold.transform, "freeGold", 0);
                Set(Widget(typeof(UIResourceShopProduct), bank.panelGold.transform, "gold_50", 0), "_codeName", "gold_50");
                foreach (var (kind, order) in new[] { (typeof(UIConsumableShopItem), "repair_hull"), (typeof(UIAmmoShopItem), "bomb_5"),
                    (typeof(UIResourceShopItem), "chest_gold"), (typeof(UIResourceShopItem), "chest_silver") })
                    Set(Widget(kind, bank.panelItems.transform, order, 0), "_codeName", order);
                // The chests tab's rows, the free chest and one bought when none is left, wake when the tab is first shown.
                foreach (var (kind, chest) in new[] { (typeof(UIChestFreeItem), ChestsType.bronze), (typeof(UIChestBuyItem), ChestsType.gold) })
                    Set(Widget(kind, bank.panelChests.transform, "chest_" + chest, 0), "_type", chest);
                bank.panelChests.SetActive(false);
                break;
            case UIOffer offer:
                // A card back of each kind, and an offer's art named after its template.
                offer.listCard = Enum.GetValues(typeof(CardBack.CardType)).Cast<CardBack.CardType>().Select(t => new CardBack(t, new Sprite())).ToList();
                offer.listImages = ((JObject)StaticData["purchases"]).Properties().Select(p => (string)p.Value["template"]).Where(t => t != null)
                    .Select(t => new Sprite { name = t }).ToList();
                break;
            case UIRateStars rate:
                // The stars a player picks from, one to four, under their row.
                for (var i = 0; i < 4; i++) Widget(typeof(UIRateStarItem), (Transform)Get(rate, "stars"), "star" + i, 0);
                break;
            case UIRatings ratings:
                // A header's label is its third child.
                foreach (var header in (List<Toggle>)Get(ratings, "topsHeaders"))
                    for (var i = 0; i < 3; i++) Widget(i < 2 ? typeof(GameObject) : typeof(LocText), header.transform, "label", 0);
                break;
            case UISettingsMenu settings:
                // The graphics levels, low to high, are the toggles under their box.
                for (var i = 0; i < 3; i++) Widget(typeof(Toggle), ((Component)Get(settings, "boxLevels")).transform, "level" + i, 0);
                break;
        }
    }

    /// <summary>The components a prefab in a GameObject field holds, which the code reads from its copies.</summary>
    static readonly Dictionary<(Type, string), Type[]> Held = new Dictionary<(Type, string), Type[]>
    {
        [(typeof(UICustomization), "_uiItemPrefab")] = new[] { typeof(Tapper), typeof(UICustomizationItem) },
        [(typeof(UIDailyPanel), "dailyAwardBox")] = new[] { typeof(DailyAwardsBox) },
        [(typeof(UIDailyPanel), "dailyAwardShipBox")] = new[] { typeof(UIDailyAwardShipBox) },
        [(typeof(UIOffer), "StartKitItem")] = new[] { typeof(StarterKitUnit) },
        // The name is typed into an input field on the name's text.
        [(typeof(UIPlayerStats), "textName")] = new[] { typeof(InputField) },
        // A LocText translates the Text beside it.
        [(typeof(LocText), null)] = new[] { typeof(Text) },
        // The ships' rows group their toggles.
        [(typeof(UIMainMenuShipsPanel), "shipsContainerGroup")] = new[] { typeof(ToggleGroup) },
        [(typeof(UIMainMenuShipsPanel), "premShipsContainerGroup")] = new[] { typeof(ToggleGroup) },
        // The materials button is pressed through the Tapper beside it.
        [(typeof(UIMenuMaterialsButton), null)] = new[] { typeof(Tapper) },
    };

    /// <summary>How many blank widgets a list or array holds: as many as the code indexes.</summary>
    static readonly Dictionary<(Type, string), int> Counts = new Dictionary<(Type, string), int>
    {
        // A header for each top.
        [(typeof(UIRatings), "topsHeaders")] = ((JObject)StaticData["tops"]).Count,
        // One for each control scheme, TypeControl's Classic, Hybrid and Steering.
        [(typeof(UISettingsMenu), "_btnControl")] = 3,
        [(typeof(UISettingsMenu), "_selections")] = 3,
        [(typeof(UISettingsBattle), "_btnControl")] = 3,
        [(typeof(UISettingsBattle), "_selections")] = 3,
    };

    static Type[] Holds(Type owner, string field) => Held.TryGetValue((owner, field), out var held) ? held : Type.EmptyTypes;

    /// <summary>A serialized class with the fields the inspector sets.</summary>
    static T Serialized<T>(params (string Field, object Value)[] fields) where T : new()
    {
        var value = new T();
        foreach (var (field, set) in fields) Set(value, field, set);
        return value;
    }
}
