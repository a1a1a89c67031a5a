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
using Warship.PhotonPlugin.Client.Contracts.Enums;

public static partial class Host
{
    static readonly JObject StaticData = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "static_data.json")));

    /// <summary>The ship templates (a fake ship, listed for its place, has none), the guns and the named kinds (money, consumables, ammo, chests) the static data gives.</summary>
    static IEnumerable<string> Templates => StaticData["ships"].Select(s => (string)s["template"]).Where(t => t != null);
    /// <summary>The gun views the ships' anchors name: the heavy main guns and the small support guns.</summary>
    static readonly string[] Guns = { "Gun_caliber_36_heavy", "Gun_caliber_8_small" };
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
                // A blank clip for the ships' sounds, the shots and the support guns' shots.
                foreach (var clips in new[] { "ships", "shots", "supShots" }) Set(view.Audio, clips, new List<AudioClip> { new AudioClip() });
                Set(view, "chestUIStates", ((JObject)StaticData["chests"]).Properties()
                    .Select(c => new ChestUIStates { name = "chest_" + c.Name, icon = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() } }).ToList());
                break;
            case UIReward reward:
                // A slot for each kind of reward: experience, silver, gold, points, chests.
                for (var i = 0; i < 5; i++) Widget(typeof(UIRewardItem), (Transform)Get(reward, "itemsBox"), "item" + i, 0);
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
                // The capsule lies along the ship's length; its size comes from the view's.
                ship.GetComponent<CapsuleCollider>().direction = 2;
                // The trigger that feels islands ahead is on the Ignore Raycast layer, which aims and balls pass through.
                ((Component)Get(ship, "islandRotateCollider")).gameObject.layer = 2;
                break;
            case SectorView sector:
                // A firing arc's trigger, on the Ignore Raycast layer too.
                sector.gameObject.layer = 2;
                break;
            case Ball ball:
                // The ball's body and trigger sphere are on the ball.
                Set(ball, "body", ball.gameObject.AddComponent<Rigidbody>());
                Set(ball, "sphere", ball.gameObject.AddComponent<SphereCollider>());
                break;
            case ShipView ship:
                // The view's capsule, and a level of detail holding the hull, whose material the sails' skins start from.
                var capsule = (CapsuleCollider)Widget(typeof(CapsuleCollider), ship.transform, "capsule", 0);
                // It only sizes the ship's own capsule, and takes no part in the physics.
                (capsule.center, capsule.radius, capsule.height, capsule.direction, capsule.enabled) = (new Vector3(0, 2, 0), 4, 24, 2, false);
                var lod = (Transform)Widget(typeof(Transform), ship.lods, "LOD0", 0);
                ((Renderer)Widget(typeof(MeshRenderer), lod, "hull", 0)).sharedMaterial = new Material(Shader.Find("Standard"));
                // The guns' anchors, named as the weapons parse them (gun_index_caliber_size_sector_type): a heavy gun for
                // each cannon of the template's firing sectors, its support guns on either side.
                // They stand on the deck along their side, turned to the left: a gun, turned by its side, fires straight out
                // of it.
                var template = StaticData["ships"].First(t => (string)t["template"] == ship.name);
                var sides = new Dictionary<string, Vector3> { ["left"] = new Vector3(-1, 0, 0), ["right"] = new Vector3(1, 0, 0), ["front"] = new Vector3(0, 0, 1), ["back"] = new Vector3(0, 0, -1) };
                var index = 0;
                void Gun(string name, string side, int i)
                {
                    var anchor = (Transform)Widget(typeof(Transform), ship.guns, name, 0);
                    (anchor.localPosition, anchor.localRotation) = (sides[side] * 4 + new Vector3(0, 3, i * 2 - 6), Quaternion.Euler(0, -90, 0));
                }
                foreach (var sector in ((JObject)template["firingSectors"]).Properties())
                    for (var i = 0; i < (int)sector.Value["cannonCount"]; i++)
                        Gun($"gun_{++index}_caliber_36_{sector.Name}_heavy", sector.Name, i);
                for (var i = 0; i < (int)template["support"]["count"]; i++)
                    Gun($"gun_{++index}_caliber_8_{(i % 2 == 0 ? "left" : "right")}_small", i % 2 == 0 ? "left" : "right", 3);
                // The sails' collider, a box from the waterline up past chain shot's arc (up to 15 high), its yards wider than
                // the hull's capsule: a ball from abeam meets the sails (and flies on) before the hull, as every ammo's ratio
                // on sails counts on.
                var sail = (Component)Widget(typeof(ShipCollider), ship.sails, "sail", 0, typeof(BoxCollider));
                (sail.GetComponent<BoxCollider>().size, sail.transform.localPosition) = (new Vector3(16, 24, 20), new Vector3(0, 12, 0));
                break;
            case Transform prefab when prefab.name == "BotNavAgent":
                // A bot's navigation agent.
                prefab.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
                break;
            case UIPlayerStats stats:
                // The name's field ends its edit in UpdateName.
                ((Text)Get(stats, "textName")).GetComponent<InputField>().onEndEdit.AddPersistentListener(stats, nameof(stats.UpdateName));
                // The field shows its text in the name's Text.
                ((Text)Get(stats, "textName")).GetComponent<InputField>().textComponent = (Text)Get(stats, "textName");
                // The rank's key, which takes the level.
                Set(Get(stats, "textRank"), "key", "player_profile_rank");
                break;
            case UIAdditionalReward extra:
                // Its ad buttons and the free ones after a forced ad take gold, twice the reward or a silver chest; the
                // button under the "next" label goes on.
                foreach (var buttons in new[] { "buttons", "freeButtons" })
                    for (var i = 0; i < 3; i++)
                        ((Button[])Get(extra, buttons))[i].onClick.AddPersistentListener(extra, new[] { nameof(extra.ClickGold), nameof(extra.ClickX2), nameof(extra.ClickSilverChest) }[i]);
                ((Text)Get(extra, "next")).gameObject.AddComponent<Button>().onClick.AddPersistentListener(extra, nameof(extra.GoToMenu));
                break;
            case ShipInYard card:
                // A ship's card is pressed through its button.
                ((Button)Get(card, "click")).onClick.AddPersistentListener(card, nameof(card.OnClick));
                break;
            case UIChestView chest:
                // The chest's animator is on the view; its fast opening's clip starts the spin.
                var animator = chest.gameObject.AddComponent<Animator>();
                animator.events[Animator.StringToHash("OpenChestFast")] = "StartSpinAnimationEvent";
                Set(chest, "_animator", animator);
                break;
            case UIMatch match:
                // A row for each ship of a team, six a side.
                foreach (var team in new[] { "myTeam", "enemyTeam" })
                    for (var i = 0; i < 6; i++) Widget(typeof(UIMatchShip), (Transform)Get(match, team), "ship" + i, 0);
                break;
            case UIStatus status:
                // The words before the seconds left: the loading's, then the start's.
                Set(status, "locKeyLoad", "splash_loading");
                Set(status, "locKeyStart", "battle_start_in");
                break;
            case UIDeath death:
                // The words before the seconds left until a sunk player picks its next ship.
                Set(death, "locKeyCountDown", "battle_next_ship_in");
                break;
            case UIChooseShip choose:
                // An item for each ship a player may own and be offered, with an icon for each class it shows; its mark of a
                // sunk ship hidden.
                for (var i = 0; i < Templates.Count(); i++)
                {
                    var item = (UIChooseShipItem)Widget(typeof(UIChooseShipItem), choose.transform, "ship" + i, 0);
                    Set(item, "classOfShip", new[] { new Sprite(), new Sprite(), new Sprite() });
                    item.deathShip.SetActive(false);
                }
                break;
            case UIAmmoTypePanel ammo:
                // The ammo each slot loads, and the speeds the panel and its icons fade in and out at.
                foreach (var (slot, type) in new[] { ("_normalSlot", CannonballType.Normal), ("_chainSlot", CannonballType.Chain), ("_bombSlot", CannonballType.Bomb) })
                    ((UIAmmoTypeSlot)Get(ammo, slot)).Type = type;
                foreach (var speed in new[] { "_panelShowSpeed", "_panelHideSpeed", "_iconsShowSpeed", "_iconsHideSpeed" }) Set(ammo, speed, 10f);
                break;
            case UIMiniShip mini:
                // An icon for each ship category, in ShipCategory's order.
                Set(mini, "shipTypes", Enum.GetValues(typeof(Warship.PhotonPlugin.Common.ShipCategory)).Cast<object>().Select(_ => new Sprite()).ToList());
                break;
            case UIBattle battle:
                // Each control scheme, TypeControl's order, holds its speed control, whose slider steps from stop to full sail;
                // the classic and hybrid schemes steer with a stick.
                var controls = (Transform[])Get(battle, "_controls");
                foreach (var control in controls)
                {
                    var slider = (Slider)Get(Fill(control.gameObject.AddComponent<MoveHelper>()), "_slider");
                    (slider.maxValue, slider.wholeNumbers) = (Ship.MaxSpeedLevel, true);
                }
                for (var i = 0; i < 2; i++) Widget(typeof(UIStick), controls[i], "stick", 0);
                break;
            case Component pad when pad is UIDraggHandler || pad is UIStick:
                // The steering scheme's wheel and the others' stick: an image 300 wide that catches the pointer; a drag
                // across its width turns the helm hard over.
                pad.gameObject.AddComponent<Image>();
                ((RectTransform)pad.transform).sizeDelta = new Vector2(300, 300);
                break;
            case WindSpark spark:
                // A wind's spark fades in and out over its life.
                Set(spark, "alphaInLifetime", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1), new Keyframe(0.8f, 1), new Keyframe(1, 0)));
                break;
            case MapEdgeView edge:
                // The edge's wall, whose material fades as a ship comes near.
                edge.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                break;
            case UIMainMenu menu:
                // The ships' strip scrolls the container of its rows in a viewport.
                var strip = (ScrollRect)Get(menu.shipsPanel, "scroll");
                strip.viewport = (RectTransform)Widget(typeof(Transform), strip.transform, "viewport", 0);
                strip.content = (RectTransform)((Component)Get(menu.shipsPanel, "shipsContainerGroup")).transform;
                // The ship list's tabs are one group, the Shop tab on.
                var tabs = (MainMenuTabs)Get(Get(menu.shipsPanel, "tabsPanel"), "tabs");
                foreach (var tab in new[] { tabs.Favorites, tabs.Port }) Set(tab, "tabToggleGroup", Get(tabs.Shop, "tabToggleGroup"));
                tabs.Shop.tabToggle.isOn = true;
                break;
            case UIBank bank:
                // The tabs are one group: a tab tapped hides the others.
                var group = (ToggleGroup)Widget(typeof(ToggleGroup), bank.transform, "tabs", 0);
                foreach (var tab in new[] { bank.salesButton, bank.silverButton, bank.goldButton, bank.rubyButton, bank.itemsButton, bank.chestsButton }) tab.group = group;
                // The gold tab's free gold for an ad and its gold pack; the items tab's goods, each naming its order, and the
                // hull repair's, the bombs' and the speed buff's texts their keys: a name, a description (the bombs' has none)
                // and a count taking the count.
                Widget(typeof(FreeGoldInBank), bank.panelGold.transform, "freeGold", 0);
                Set(Widget(typeof(UIResourceShopProduct), bank.panelGold.transform, "gold_50", 0), "_codeName", "gold_50");
                void Keys(object goods, string key)
                {
                    Set(goods, "_nameLocCode", "menu_material_button_" + key + "_name");
                    if (goods is UIConsumableShopItem) Set(goods, "_descriptionLocCode", "menu_material_button_" + key + "_desc");
                    Set(goods, "_remainLocCode", "popup_open_chest_remain");
                }
                foreach (var (kind, order, key) in new[] { (typeof(UIConsumableShopItem), "repair_hull", "rep_hull"), (typeof(UIAmmoShopItem), "bomb_5", "bombs"),
                    (typeof(UIResourceShopItem), "chest_gold", null), (typeof(UIResourceShopItem), "chest_silver", null) })
                {
                    var goods = Widget(kind, bank.panelItems.transform, order, 0);
                    Set(goods, "_codeName", order);
                    if (key != null) Keys(goods, key);
                }
                // The speed buff, sold for gold, counts the player's speed buffs.
                var buff = Widget(typeof(UIConsumableShopItem), bank.panelItems.transform, "buff_speed", 0);
                Set(buff, "_codeName", "buff_speed");
                Set(buff, "_type", Enum.Parse(Get(buff, "_type").GetType(), "SpeedBuff"));
                Keys(buff, "speed");
                // The chests tab's rows, the free chest, those bought when none is left (the free and bought ones with the key
                // of their count's text) and the VIP chest's points, wake when the tab is first shown.
                foreach (var (kind, chest) in new[] { (typeof(UIChestFreeItem), ChestsType.bronze), (typeof(UIChestBuyItem), ChestsType.gold),
                    (typeof(UIChestBuyItem), ChestsType.silver), (typeof(UIChestProgressItem), ChestsType.vip) })
                {
                    var row = Widget(kind, bank.panelChests.transform, "chest_" + chest, 0);
                    Set(row, "_type", chest);
                    if (row is UIChestItem) Set(row, "_remainLocCode", "popup_open_chest_remain");
                }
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
            case UIWorkshop workshop:
                // The compass finds the workshop by its tag; the modes' toggles are in their group, the guns' toggles
                // under their line's group.
                workshop.gameObject.tag = "Workshop";
                // The compass is a prefab the workshop copies; its copy is shown.
                ((Component)Get(workshop, "compassAnimScriptPrefab")).gameObject.SetActive(false);
                var modes = Get(workshop, "modeToggleGroup");
                foreach (var toggle in ((Component)modes).GetComponentsInChildren<Toggle>(true)) toggle.group = (ToggleGroup)Get(modes, "modeButtonsToggleGroup");
                // The customization's set or buy button is shown with its anchor, once an item is chosen.
                var customization = Get(workshop, "customization");
                ((Component)Get(customization, "_setBuyCustomizationButton")).transform.SetParent(((GameObject)Get(customization, "_buttonAnchor")).transform, false);
                var guns = Get(workshop, "cannonsUpgrade");
                foreach (var gun in new[] { "normalCannon", "premiumCannon", "normalFalconet", "premiumFalconet" })
                {
                    var line = (ToggleGroup)Get(guns, gun.EndsWith("Cannon") ? "cannonsToggleGroup" : "falconetsToggleGroup");
                    var toggle = (Toggle)Get(guns, gun + "Toggle");
                    toggle.transform.SetParent(line.transform, false);
                    toggle.group = line;
                }
                break;
            case UISettingsMenu settings:
                // The graphics levels, low to high, are the toggles under their box, in its group, the lowest on (the group
                // keeps one on) until the settings show the level kept; the slider steps through them.
                var levels = (Toggler)Get(settings, "boxLevels");
                for (var i = 0; i < 3; i++)
                {
                    var level = (Toggle)Widget(typeof(Toggle), levels.transform, "level" + i, 0);
                    (level.group, level.isOn) = (levels, i == 0);
                }
                var graphics = (Slider)Get(settings, "graphicSettings");
                (graphics.maxValue, graphics.wholeNumbers) = (2, true);
                // A flag for each language under their box, in its group.
                var flags = (Toggler)Get(settings, "boxFlags");
                foreach (var language in Enum.GetValues(typeof(LocLang)).Cast<LocLang>().Where(l => l != LocLang.unknown))
                {
                    var flag = Widget(typeof(UILangFlag), flags.transform, language.ToString(), 0, typeof(Toggle));
                    Set(flag, "language", language);
                    ((Component)flag).GetComponent<Toggle>().group = flags;
                }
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
        // The damage marker plays its animation on each hit.
        [(typeof(UIDamageDirection), null)] = new[] { typeof(Animation) },
        // The materials button is pressed through the Tapper beside it.
        [(typeof(UIMenuMaterialsButton), null)] = new[] { typeof(Tapper) },
        // The compass holds its script and the animator that zooms it; the part it destroys has its own animator.
        [(typeof(UIWorkshop), "compassAnimScriptPrefab")] = new[] { typeof(CompassAnimScript), typeof(Animator) },
        [(typeof(CompassAnimScript), "compassToDestroy")] = new[] { typeof(Animator) },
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
        [(typeof(UIBattle), "_controls")] = 3,
        [(typeof(UIAdditionalReward), "buttons")] = 3,
        [(typeof(UIAdditionalReward), "freeButtons")] = 3,
        // A ship's sound sources that its shots take in turn.
        [(typeof(ShipAudio), "shots")] = 1,
        [(typeof(ShipAudio), "supportShots")] = 1,
    };

    static Type[] Holds(Type owner, string field) => Held.TryGetValue((owner, field), out var held) ? held : Type.EmptyTypes;

    /// <summary>
    /// A battle map's scene without its art: the teams' spawn points facing each other across the middle, the bots'
    /// waypoints around it, the sea's two waters, and the tutorial's markers, hidden until their steps show them: areas
    /// the ship sails into and ones the camera looks at.
    /// </summary>
    static void BattleMap(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var map = Fill(go.AddComponent<MapBattle>());
        // Two rows sailing side by side, 250 apart, out of the guns' range (200-240) of each other; the second two places
        // astern, so that its ships, sailing ahead from the start, come abeam of the first's. The tutorial's rows are 150
        // apart: its markers and shore are laid out from its player's row, and its one bot, lifted out of the fight at
        // the start (TutorialStep1), is placed in range by step 10.
        var row = name == "Map_Battle_Tutorial" ? 75 : 125;
        for (var team = 0; team < 2; team++)
        {
            var spawns = (Transform)Widget(typeof(Transform), (Transform)Get(map, "teamSpawns"), "team" + team, 0);
            for (var i = 0; i < 6; i++)
                ((Component)Widget(typeof(SpawnPoint), spawns, "spawn" + i, 0)).transform.position = new Vector3(team == 0 ? -row : row, 0, (i - 2.5f - 2 * team) * 50);
        }
        // The sea, on the Water layer, which the aim's ray meets.
        var sea = (BoxCollider)Widget(typeof(BoxCollider), go.transform, "sea", 0);
        (sea.size, sea.isTrigger, sea.gameObject.layer) = (new Vector3(2000, 0, 2000), true, 4);
        // Its fancy and simple water, which the settings' toggle switches.
        Widget(typeof(WaterChooser), go.transform, "water", 0);
        foreach (var corner in new[] { new Vector3(-250, 0, -250), new Vector3(250, 0, -250), new Vector3(250, 0, 250), new Vector3(-250, 0, 250) })
            ((Transform)Widget(typeof(Transform), (Transform)Get(map, "botWaypointsParent"), "waypoint", 0)).position = corner;
        // The tutorial's shore off the right of the players' row, which its step 10 measures to place the enemy in range.
        if (name == "Map_Battle_Tutorial")
        {
            var shore = (BoxCollider)Widget(typeof(BoxCollider), go.transform, "shore", 0);
            (shore.size, shore.transform.position) = (new Vector3(20, 40, 2000), new Vector3(110, 0, 0));
        }
        var markers = new[] { (map.marker_1_for_look, new Vector3(-150, 0, -100), true), (map.marker_2_for_look, new Vector3(150, 0, -100), true),
            (map.marker_3_for_look, new Vector3(0, 0, 0), true), (map.marker_1_for_ship, new Vector3(-75, 0, -40), false), (map.marker_2_for_ship, new Vector3(-75, 0, 40), false) };
        foreach (var (marker, position, look) in markers)
        {
            marker.position = position;
            marker.gameObject.AddComponent<BoxCollider>().size = new Vector3(40, 40, 40);
            marker.GetComponent<BoxCollider>().isTrigger = !look;
            marker.gameObject.AddComponent<AreaTrigger>().isRaycastTarget = look;
            if (look) marker.gameObject.layer = 18;
            marker.gameObject.SetActive(false);
        }
        go.SetActive(true);
    }

    /// <summary>A serialized class with the fields the inspector sets.</summary>
    static T Serialized<T>(params (string Field, object Value)[] fields) where T : new()
    {
        var value = new T();
        foreach (var (field, set) in fields) Set(value, field, set);
        return value;
    }
}
