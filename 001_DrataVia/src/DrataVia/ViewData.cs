/*
 * Holds the art, audio and effect assets for ships, guns, cannonballs, icons and flags, and turns
 * names, indices and enum values into spawned views or sprites. OnSpawn must run before any
 * lookup: it fills the name-keyed dictionaries from the serialized lists, builds the sail skin
 * table, computes the flag UV tables and fills the customize icon arrays. Until then the maps are
 * empty and the icon arrays are null. Index overloads read a ship's Template string from
 * App.Backend.Ships and pass it to the string overloads, where it is the key into mapShips. The
 * nested serializable classes hold the effect, audio and icon assets and are reached through this
 * object's properties and fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using UnityEngine.Assertions;
using UnityEngine.U2D;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DrataVia
{
    public class ViewData : BaseObj
    {
        [SerializeField] private List<ShipSailsColor> SailColors;    

        /// <summary>
        /// Atlas searched by ship name plus a suffix in ShipIcon and ShipSpecialIcon.
        /// </summary>
        [SerializeField] private SpriteAtlas shipsHD;
        /// <summary>
        /// Each entry's Name becomes its key in mapShips during OnSpawn, and a repeated Name makes
        /// Dictionary.Add throw there.
        /// </summary>
        [SerializeField] private List<ShipViewData> ships;
        /// <summary>
        /// Each entry's view object name must be unique, which CheckUniqueName enforces, and its
        /// Name is the key in mapGuns.
        /// </summary>
        [SerializeField] private List<GunViewData> guns;
        [SerializeField] private List<ShipTypeIcon> shipTypes;
        /// <summary>
        /// Indexed by rank clamped into the list's bounds by RankIcon.
        /// </summary>
        [SerializeField] private List<Sprite> ranks;
        /// <summary>
        /// Indexed directly by place; GetRatingPlace returns null outside the list.
        /// </summary>
        [SerializeField] private List<Sprite> ratingPlaceIcons;

        /// <summary>
        /// One prefab per CannonballType handled by SpawnBall, each pre-spawned in OnSpawn.
        /// </summary>
        [SerializeField] private BallView ballNormal;
        [SerializeField] private BallView ballChain;
        [SerializeField] private BallView ballBomb;
        [SerializeField] private BallView ballSupport;

        public List<GameObject> shipsMenu = new ();
        public List<GameObject> shipsBattle = new ();

        [SerializeField] private EffectsViewData effects;
        [SerializeField] private CameraShakeEffects cameraShakeEffects;
        public EffectsViewData Effects => effects;
        public CameraShakeEffects CameraShakeEffects => cameraShakeEffects;

        [SerializeField] private AudioViewData _audio;
        public AudioViewData Audio => _audio;

        /// <summary>
        /// TeamEnemyColor returns enemyColor for true and teamColor for false.
        /// </summary>
        [SerializeField] public Color teamColor = Color.green;
        [SerializeField] public Color enemyColor = Color.red;

        /// <summary>
        /// Copied into mapNamedIcons keyed by each entry's name field.
        /// </summary>
        [SerializeField] private List<NamedIcon> namedIcons;

        [SerializeField] private List<ChestUIStates> chestUIStates;
        
        /// <summary>
        /// Indexed by the numeric value of OriginCountry, so the list order must follow that enum.
        /// </summary>
        [SerializeField] private List<Sprite> NationFlagsPortUI;
        public List<Texture> NationFlagsShipyardPanelCustom;
        
        /// <summary>
        /// One texture holding every flag in a grid of padded cells; InitFlags turns the pixel
        /// sizes below into UV coordinates for it.
        /// </summary>
        [SerializeField] private  Texture flags;
        /// <summary>
        /// Flag size and padding are in pixels, and the padding applies to every side of a cell.
        /// nativeTextureSize is the texture's pixel size, used to turn those pixels into 0..1 UV
        /// units.
        /// </summary>
        [SerializeField] private int flagWidth = 256;
        [SerializeField] private int flagHeight = 128;
        [SerializeField] private int flagPad = 8;
        [SerializeField] private Vector2 nativeTextureSize;
        
        public ShipCharsIconsForCustomize ShipCharIconsCustomize;
        public PlayerCharsIconsForCustomize PlayerCharIconsCustomize;

        /// <summary>
        /// View names already registered by CheckUniqueName; only gun views are added.
        /// </summary>
        private List<string> names = new();

        private Dictionary<string, GunViewData> mapGuns = new();
        private Dictionary<string, ShipViewData> mapShips = new();
        private Dictionary<string, NamedIcon> mapNamedIcons = new();
        private Dictionary<string, ChestUIStates> mapChestUIState = new();
        /// <summary>
        /// Filled in OnSpawn for SailsSkinType values 0 through 14, one SkinUIData each.
        /// </summary>
        private Dictionary<SailsSkinType, SkinUIData> skins = new();
        
        
        /// <summary>
        /// Throws when the name is not a key in mapGuns. Otherwise it spawns a copy of the gun's
        /// view prefab under parent and returns that copy's GunView.
        /// </summary>
        public GunView SpawnGun(string name, Transform parent)
        {
            GunViewData viewData;
            if (!mapGuns.TryGetValue(name, out viewData))
            {
                throw new Exception($"Gun View \"{name}\" Not Found");
            }

            return Boot.Spawn(parent, viewData.View.gameObject).GetComponent<GunView>();
        }

        /// <summary>
        /// Template is the string key into mapShips, and an unknown key throws KeyNotFoundException
        /// from the indexer in the string overload.
        /// </summary>
        public void LoadBattle(int index)
        {
            LoadBattle(App.Backend.Ships[index].Template);
        }

        public void LoadBattle(string name)
        {
            mapShips[name].LoadBattle();
        }

        public ShipView SpawnBattleShip(int index, Transform parent)
        {
            return SpawnBattleShip(App.Backend.Ships[index].Template, parent);

        }

        /// <summary>
        /// Unlike SpawnMenuShip there is no fallback, so an unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        public ShipView SpawnBattleShip(string name, Transform parent)
        {
            return mapShips[name].SpawnBattle(parent);
        }

        public ShipMenuView SpawnMenuShip(int index, Transform parent)
        {
            return SpawnMenuShip(App.Backend.Ships[index].Template, parent);
        }

        /// <summary>
        /// A null, empty or unknown name logs an error and falls back to "Corvette_01". That entry
        /// must exist in ships, or the indexer below throws anyway.
        /// </summary>
        public ShipMenuView SpawnMenuShip(string name, Transform parent)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogError($"EMPTY!!!!!!!!!!!!!!!!!!");
                name = "Corvette_01";
            }
            else
            {
                if (!mapShips.ContainsKey(name))
                {
                    Debug.LogError($"NOT FOUND !!!!!!!!!!!!!!!!!!" + name);
                    name = "Corvette_01";
                }
            }
            return mapShips[name].SpawnMenu(parent);
        }

        /// <summary>
        /// Passes the call to every ShipViewData in list order.
        /// </summary>
        public void UnloadSkins()
        {
            for (var i = 0; i < ships.Count; i++)
            {
                ships[i].UnloadSkins();
            }
        }

        public Sprite GetNationFlag(ShipNationsData.OriginCountry country)
        {
            // The enum value is the list index, so a country past the end of the list throws
            // ArgumentOutOfRangeException.
            return NationFlagsPortUI[(int)country];
        }

        public Sprite ShipSpecialIcon(int index)
        {
            return ShipSpecialIcon(App.Backend.Ships[index].Template);
        }

        /// <summary>
        /// Tries name + "_Item" first and falls back to name + "_icon". With "Corvette_01" it looks
        /// up "Corvette_01_Item", then "Corvette_01_icon", and returns null if the atlas has
        /// neither. A null or empty name uses "Corvette_01".
        /// </summary>
        public Sprite ShipSpecialIcon(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "Corvette_01";
            }
            var icon = shipsHD.GetSprite(name + "_Item");
            if (icon == null) icon = shipsHD.GetSprite(name + "_icon");
            return icon;
        }        

        public Sprite ShipIcon(int index)
        {
            return ShipIcon(App.Backend.Ships[index].Template);
        }

        /// <summary>
        /// Looks up only the "_icon" sprite and returns null when the atlas lacks it.
        /// </summary>
        public Sprite ShipIcon(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "Corvette_01";
            }
            var icon = shipsHD.GetSprite(name + "_icon");
            return icon;
        }

        public Sprite RankIcon(int rank)
        {
            // Out-of-range ranks are clamped rather than rejected. With 5 sprites, rank 9 gives
            // index 4 and rank -2 gives index 0. An empty list still throws, because the clamp
            // yields 0 or -1.
            return ranks[Mathf.Clamp(rank, 0, ranks.Count - 1)];
        }

        public ShipTypeIcon ShipType(Warship.PhotonPlugin.Common.ShipCategory category)
        {
            // The category's numeric value is used as the list index, so shipTypes must follow the
            // ShipCategory order.
            return shipTypes[(int)category];
        }
        
        // rating place

        public Sprite GetRatingPlace(int index)
        {
            // Out-of-range places, including negative ones, give null instead of an exception, so
            // callers must handle a missing sprite.
            if (index >= 0 && index < ratingPlaceIcons.Count)
            {
                return ratingPlaceIcons[index];
            }
            else
            {
                return null;
            }
        }

        // balls

        private BallView SpawnBallNormal(Transform parent)
        {
            // Each private ball helper spawns a copy of its prefab under parent and returns the
            // BallView that Init hands back.
            return Boot.Spawn(parent, ballNormal.gameObject).GetComponent<BallView>().Init();
        }

        private BallView SpawnBallChain(Transform parent)
        {
            return Boot.Spawn(parent, ballChain.gameObject).GetComponent<BallView>().Init();
        }

        private BallView SpawnBallBomb(Transform parent)
        {
            return Boot.Spawn(parent, ballBomb.gameObject).GetComponent<BallView>().Init();
        }

        private BallView SpawnBallSupport(Transform parent)
        {
            return Boot.Spawn(parent, ballSupport.gameObject).GetComponent<BallView>().Init();
        }

        public BallView SpawnBall(CannonballType type, Transform parent)
        {
            // Any CannonballType value besides the four listed throws.
            switch (type)
            {
                case CannonballType.Normal: return SpawnBallNormal(parent);
                case CannonballType.Chain: return SpawnBallChain(parent);
                case CannonballType.Bomb: return SpawnBallBomb(parent);
                case CannonballType.Support: return SpawnBallSupport(parent);
                default: throw new Exception($"Unsupported Ball Type \"{type}\"");
            }
        }

        // strings

        public string RankToString(int category)
        {
            // Only 1 to 6 map to Roman numerals; 0, 7 or a negative value throws.
            switch (category)
            {
                case  1: return "I";
                case  2: return "II";
                case  3: return "III";
                case  4: return "IV";
                case  5: return "V";
                case  6: return "VI";
                default:
                    throw new Exception($"Unknown Ship Category \"{category}\"");
            }
        }

        // named icons

        public Sprite GetNamedIcon(string name)
        {
            NamedIcon icon;
            // A missing name is logged and gives null rather than an exception, so callers must
            // check for null.
            if (!mapNamedIcons.TryGetValue(name, out icon))
            {
                Debug.LogErrorFormat("ViewData: Named Icon Not Found: \"{0}\"", name);
                return null;
            }
            return icon.icon;
        }

        /// <summary>
        /// Returns the sprite array stored under the name, or logs an error and returns null when
        /// the name is unknown.
        /// </summary>
        public Sprite[] GetChestUIStates(string name)
        {
            ChestUIStates icon;
            if (!mapChestUIState.TryGetValue(name, out icon))
            {
                Debug.LogErrorFormat("ViewData: Named Icon Not Found: \"{0}\"", name);
                return null;
            }
            return icon.icon;
        }

        public Color TeamEnemyColor(bool enemy)
        {
            return enemy? enemyColor : teamColor;
        }

        /// <summary>
        /// The order matters. A duplicate name in guns, ships, namedIcons or chestUIStates throws
        /// and stops every later step, so the flag tables and customize icon arrays stay unfilled.
        /// Effect prefabs are pre-spawned by a coroutine, one per frame, after this method has
        /// returned.
        /// </summary>
        protected override void OnSpawn()
        {
            // Pre Spawn Balls
            Boot.PreSpawn(ballNormal.gameObject);
            Boot.PreSpawn(ballChain.gameObject);
            Boot.PreSpawn(ballBomb.gameObject);
            Boot.PreSpawn(ballSupport.gameObject);
            // Init Section
            StartCoroutine(effects.Init());
            _audio.Init();
            // Check Unique Names
            foreach (var gun in guns)
            {
                // Two different names must be unique: the view object's name, checked here, and
                // gun.Name, the dictionary key that Add rejects when repeated.
                CheckUniqueName(gun.View);
                mapGuns.Add(gun.Name, gun);
                Boot.PreSpawn(gun.View.gameObject);
            }
            foreach (var ship in ships)
            {
                mapShips.Add(ship.Name, ship);
            }
            foreach (var icon in namedIcons)
            {
                mapNamedIcons.Add(icon.name, icon);
            }
            foreach (var icon in chestUIStates)
            {
                mapChestUIState.Add(icon.name,icon);
            }
            // Builds a SkinUIData for each value from 0 to 14, and each constructor throws when
            // its icon resource is missing. Every one of those values therefore needs an icon, and
            // a skin value above 14 has no entry for GetSkin.
            for (int i = 0; i < 15; i++)
            {
                skins.Add((SailsSkinType)i,new SkinUIData((SailsSkinType)i));
            }
            // These three calls must finish before FillMaterialFlag, FillRawImageFlag or the
            // GetCharSprite methods are used, since those read the lists and arrays built here.
            InitFlags();
            ShipCharIconsCustomize.Init();
            PlayerCharIconsCustomize.Init();
        }

        /// <summary>
        /// Uses a linear List.Contains and throws on the second object with the same name.
        /// </summary>
        private void CheckUniqueName(BaseBehaviour obj)
        {
            if (names.Contains(obj.name))
            {
                throw new Exception(string.Format("View Data Duplicated Name \"{0}\"", obj.name));
            }
            names.Add(obj.name);
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for any type that OnSpawn did not add.
        /// </summary>
        public SkinUIData GetSkin(SailsSkinType type)
        {
            return skins[type];
        }

        #region Flags

        /// <summary>
        /// Both lists are indexed by the FlagType value: offsets shift a material's texture, and
        /// rects crop a RawImage. InitFlags fills both with 57 entries.
        /// </summary>
        private List<Vector2> flagOffsets = new List<Vector2>();
        private List<Rect> flagRects = new List<Rect>();

        /// <summary>
        /// Lays flags out row by row, with count cells per row and rows running toward negative v.
        /// With a 2048x2048 texture, 256x128 flags and a pad of 8, a cell is 272x144 pixels and
        /// count = 2048/272 = 7. Flag 9 is then at row 1, column 2. Its offset is (0.2656,
        /// -0.0703). Its rect starts at (0.0039 + 0.2656, 0.0039 - 0.1406) = (0.2695, -0.1367) and
        /// has size 0.125x0.0625. If the texture is narrower than one cell, count is 0 and i /
        /// count throws DivideByZeroException.
        /// </summary>
        private void InitFlags()
        {
            float texH = (float)flagHeight / nativeTextureSize.y;
            float texW = (float)flagWidth / nativeTextureSize.x;
            float padX = (float)flagPad / nativeTextureSize.x;
            float padY = (float)flagPad / nativeTextureSize.y;
            float cellH = (float)(flagHeight + flagPad * 2) / nativeTextureSize.y;
            float cellW = (float)(flagWidth + flagPad * 2) / nativeTextureSize.x;
            int count = (int)nativeTextureSize.x / (flagWidth + flagPad * 2);
            
            // The local hides the texture field of the same name. The 57 entries are built
            // whatever the texture holds, so FlagType values must stay below 57 to index the
            // lists.
            int flags = 57;
            for (int i = 0; i < flags; i++)
            {
                var row = i / count;
                
                var col = i % count;

                flagOffsets.Add(new Vector2(cellW * col, -cellH * row));
                flagRects.Add(new Rect(padX + cellW * col, padY - cellH*(row+1), texW, texH));

            }
        }

        /// <summary>
        /// Assigns the whole flags texture and moves it by the flag's cell offset. The material's
        /// tiling is not changed here.
        /// </summary>
        public void FillMaterialFlag(Material material, FlagType flag)
        {
            material.mainTexture = flags;
            material.mainTextureOffset = flagOffsets[(int)flag];
        }

        /// <summary>
        /// Crops the RawImage to the flag's own area, inside the cell padding.
        /// </summary>
        public void FillRawImageFlag(RawImage image, FlagType flag)
        {
            image.texture = flags;
            image.uvRect = flagRects[(int)flag];
        }

        #endregion
    }

    /// <summary>
    /// Built once per skin type in OnSpawn. It loads the sprite named "Sails_Skin_UI_" plus the
    /// enum's ToString text and throws at once if the resource is missing.
    /// </summary>
    public class SkinUIData
    {
        public SailsSkinType Type { get; private set; }
        public string        Name { get; private set; }
        public string        IconName { get; private set; }
        public Sprite        Icon { get; private set; }

        public SkinUIData(SailsSkinType type)
        {
            Type = type;
            // ToString gives the enum member name, or the number as text for a value with no named
            // member, and that text becomes part of IconName.
            Name = Type.ToString();
            IconName = "Sails_Skin_UI_" + Name;
            Icon = Bootstrapper.ResourcesManager.Load<Sprite>(IconName);
            if (Icon == null)
            {
                throw new Exception(string.Format("Sails Skin Icon \"{0}\" Not Found", IconName));
            }
        }
    }
    
    /// <summary>
    /// Each Random method picks an entry from its own list through RandomElement. Init has an empty
    /// body but is still called from ViewData.OnSpawn.
    /// </summary>
    [Serializable]
    public class AudioViewData
    {
        [SerializeField] private List<AudioClip> ships;
        [SerializeField] private List<AudioClip> shots;
        [SerializeField] private List<AudioClip> supShots;

        public AudioClip RandomShip()
        {
            return ships.RandomElement();
        }

        public AudioClip RandomShot()
        {
            return shots.RandomElement();
        }

        public AudioClip RandomSupportShot()
        {
            return supShots.RandomElement();
        }

        public void Init()
        {
        }
    }
    
    /// <summary>
    /// Each Spawn method spawns a copy of one prefab and calls Init with a position and a
    /// direction. Only hullsFire is given a parent, and the splash and ground effects always pass
    /// Vector3.forward as their direction.
    /// </summary>
    [Serializable]
    public class EffectsViewData
    {
        [SerializeField] private BaseEffect shootBasic;
        [SerializeField] private BaseEffect shootPremium;
        [SerializeField] private BaseEffect splashSmall;
        [SerializeField] private BaseEffect splashBig;
        [SerializeField] private BaseEffect hitGround;
        [SerializeField] private BaseEffect shipCollide;
        [SerializeField] private BaseEffect shipSpawned;
        [SerializeField] private BaseEffect hullsFire;
        [SerializeField] private BaseEffect hitHullsNormal;
        [SerializeField] private BaseEffect hitHullsBomb;
        [SerializeField] private BaseEffect hitSailsNormal;
        [SerializeField] private BaseEffect hitSailsBomb;
        [SerializeField] private BaseEffect deathCorvette;
        [SerializeField] private BaseEffect deathFrigate;
        [SerializeField] private BaseEffect deathShipOfLine;

        /// <summary>
        /// The premium flag only chooses which prefab is spawned; both receive the same position
        /// and normal.
        /// </summary>
        public void SpawnShoot(Vector3 pos, Vector3 normal, bool premium)
        {
            if (premium)
            {
                Boot.Spawn(shootPremium.gameObject).GetComponent<BaseEffect>().Init(pos, normal);
            }
            else
            {
                Boot.Spawn(shootBasic.gameObject).GetComponent<BaseEffect>().Init(pos, normal);
            }
        }

        public void SpawnSplash(Vector3 pos, bool big)
        {
            if (big)
            {
                Boot.Spawn(splashBig.gameObject).GetComponent<BaseEffect>().Init(pos, Vector3.forward);
            }
            else
            {
                Boot.Spawn(splashSmall.gameObject).GetComponent<BaseEffect>().Init(pos, Vector3.forward);
            }
        }

        public void SpawnHitGround(Vector3 pos)
        {
            Boot.Spawn(hitGround.gameObject).GetComponent<BaseEffect>().Init(pos, Vector3.forward);
        }

        public ShipFireEffect SpawnHullsFire(Transform parent)
        {
            // Init's return value is cast with as, so the result is null if Init returns something
            // other than a ShipFireEffect.
            return Boot.Spawn(parent, hullsFire.gameObject).GetComponent<ShipFireEffect>().Init() as ShipFireEffect;
        }

        public void SpawnHitHulls(Vector3 pos, Vector3 dir, bool bomb)
        {
            if (bomb)
            {
                Boot.Spawn(hitHullsBomb.gameObject).GetComponent<BaseEffect>().Init(pos, dir);
            }
            else
            {
                Boot.Spawn(hitHullsNormal.gameObject).GetComponent<BaseEffect>().Init(pos, dir);
            }
        }

        public void SpawnHitSails(Vector3 pos, Vector3 dir, bool bomb)
        {
            if (bomb)
            {
                Boot.Spawn(hitSailsBomb.gameObject).GetComponent<BaseEffect>().Init(pos, dir);
            }
            else
            {
                Boot.Spawn(hitSailsNormal.gameObject).GetComponent<BaseEffect>().Init(pos, dir);
            }
        }

        /// <summary>
        /// Light, Medium and Heavy each map to a death prefab, and any other category throws
        /// NotSupportedException.
        /// </summary>
        public BaseEffect SpawnShipDeath(Vector3 pos, Vector3 dir, Warship.PhotonPlugin.Common.ShipCategory category)
        {
            switch (category)
            {
                case Warship.PhotonPlugin.Common.ShipCategory.Light: return Boot.Spawn(deathCorvette.gameObject).GetComponent<BaseEffect>().Init(pos, dir);
                case Warship.PhotonPlugin.Common.ShipCategory.Medium: return Boot.Spawn(deathFrigate.gameObject).GetComponent<BaseEffect>().Init(pos, dir);
                case Warship.PhotonPlugin.Common.ShipCategory.Heavy: return Boot.Spawn(deathShipOfLine.gameObject).GetComponent<BaseEffect>().Init(pos, dir);
                default: throw new NotSupportedException($"Unknown Ship Category \"{category}\"");
            }
        }

        public BaseEffect SpawnShipCollideEffect(Vector3 pos, Vector3 dir)
        {
            return Boot.Spawn(shipCollide.gameObject).GetComponent<BaseEffect>().Init(pos, dir);
        }
        
        public BaseEffect SpawnShipSpawnedEffect(Vector3 pos, Vector3 dir)
        {
            return Boot.Spawn(shipSpawned.gameObject).GetComponent<BaseEffect>().Init(pos, dir);
        }
        
        /// <summary>
        /// Each yield return null waits one frame, so the 15 prefabs reach PreSpawn over 15 frames.
        /// The method only does work when run as a coroutine, as OnSpawn does, because calling it
        /// directly runs none of its body.
        /// </summary>
        public System.Collections.IEnumerator Init()
        {
            Boot.PreSpawn(shootBasic.gameObject);
            yield return null;
            Boot.PreSpawn(shootPremium.gameObject);
            yield return null;
            Boot.PreSpawn(splashSmall.gameObject);
            yield return null;
            Boot.PreSpawn(splashBig.gameObject);
            yield return null;
            Boot.PreSpawn(hitGround.gameObject);
            yield return null;
            Boot.PreSpawn(hullsFire.gameObject);
            yield return null;
            Boot.PreSpawn(hitHullsNormal.gameObject);
            yield return null;
            Boot.PreSpawn(hitHullsBomb.gameObject);
            yield return null;
            Boot.PreSpawn(hitSailsNormal.gameObject);
            yield return null;
            Boot.PreSpawn(hitSailsBomb.gameObject);
            yield return null;
            Boot.PreSpawn(deathCorvette.gameObject);
            yield return null;
            Boot.PreSpawn(deathFrigate.gameObject);
            yield return null;
            Boot.PreSpawn(deathShipOfLine.gameObject);
            yield return null;
            Boot.PreSpawn(shipCollide.gameObject);
            yield return null;
            Boot.PreSpawn(shipSpawned.gameObject);
            yield return null;
        }
    }

    [Serializable]
    public class CameraShakeEffects
    {
        [SerializeField] public ShakePreset ShipCollide;
        [SerializeField] public ShakePreset ShipLightDamageReceived;
        [SerializeField] public ShakePreset ShipHeavyDamageReceived;
    }


    /// <summary>
    /// Init packs the seven sprites in a fixed order, and GetCharSprite indexes them by the
    /// SailsEffectsMap value. That enum's first seven values must therefore follow Range, Reload,
    /// Damage, Health, Durability, MaxSpeed, TurnTime. Calling GetCharSprite before Init throws
    /// NullReferenceException.
    /// </summary>
    [Serializable]
    public class ShipCharsIconsForCustomize
    {
        [SerializeField] private Sprite Range;
        [SerializeField] private Sprite Reload;
        [SerializeField] private Sprite Damage;
        [SerializeField] private Sprite Health;
        [SerializeField] private Sprite Durability;
        [SerializeField] private Sprite MaxSpeed;
        [SerializeField] private Sprite TurnTime;

        private Sprite[] _ary;

        public void Init()
        {
            _ary = new[]{ Range, Reload, Damage, Health, Durability, MaxSpeed, TurnTime };
        }

        public Sprite GetCharSprite(SkinsUIMapper.SailsEffectsMap effect)
        {
            return _ary[(int)effect];
        }
    }

    /// <summary>
    /// Same scheme as the ship icons, with two sprites: FlagsEffectsMap value 0 picks Exp, value 1
    /// picks Money, and any other value throws.
    /// </summary>
    [Serializable]
    public class PlayerCharsIconsForCustomize
    {
        [SerializeField] private Sprite Exp;
        [SerializeField] private Sprite Money;


        private Sprite[] _ary;

        public void Init()
        {
            _ary = new[] { Exp, Money };
        }

        public Sprite GetCharSprite(SkinsUIMapper.FlagsEffectsMap effect)
        {
            return _ary[(int)effect];
        }

    }


}
