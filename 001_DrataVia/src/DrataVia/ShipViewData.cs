/*
 * Caches one ship's view assets by ship name, loading each lazily on first use: sail skin textures
 * per skin type, and battle and menu prefabs found in App.ViewData. The spawn methods load the
 * prefab, instantiate it under a parent and record each instance in a list. Despawn destroys an
 * instance and, once its list is empty, drops the cached prefab and asks Unity to unload unused
 * assets. Textures stay cached until UnloadSkins is called.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


namespace DrataVia
{
    [Serializable]
    public class ShipViewData
    {
        [SerializeField]
        private string name;
        [SerializeField]
        private bool hasSkins = true;

        /// <summary>
        /// Ships whose sails reuse another ship's textures. Names not listed use their own.
        /// </summary>
        private Dictionary<string, string> _sailsReuse = new Dictionary<string, string>
        {
            {"Frigate_08", "Corvette_02"},
            {"Corvette_06", "Frigate_06"},
            {"Corvette_08", "Frigate_06"},
            {"Corvette_09", "Frigate_01"},
            {"Corvette_10", "Frigate_01"},
            {"Corvette_11", "Frigate_06"},
            {"Frigate_09", "Ship_of_line_07"},
            {"Frigate_10", "Corvette_02"},
            {"Frigate_11", "Frigate_01"},
            {"Frigate_12", "Frigate_01"},
            {"Frigate_13", "Frigate_03"},
            {"Ship_of_line_08", "Ship_of_line_01"},
            {"Ship_of_line_09", "Ship_of_line_05"},
            {"Ship_of_line_10", "Corvette_02"},
            {"Corvette_13", "Corvette_01"},
            {"Corvette_14", "Frigate_06"},
            {"Corvette_15", "Corvette_05"},
            {"Frigate_16", "Frigate_01"}
        };
        private Dictionary<SailsSkinType, Texture> loadedSkins = new Dictionary<SailsSkinType, Texture>();
        /// <summary>
        /// Live instances; each list's count decides when its cached prefab is released.
        /// </summary>
        private List<ShipView> battles = new List<ShipView>();
        private List<ShipMenuView> menus = new List<ShipMenuView>();
        private ShipView resBattle;
        private ShipMenuView resMenu;


        public string Name { get { return name; } }
        public bool LackSkins { get { return !hasSkins; } }


        /// <summary>
        /// The path uses the remapped ship name and the enum name, e.g. Frigate_08 gives
        /// Sails_Skin_Corvette_02_ followed by the type name.
        /// </summary>
        private string GetSkinName (SailsSkinType type)
        {
            string name = this.name;
            if (_sailsReuse.ContainsKey (name))
            {
                name = _sailsReuse [name];
            }
            return string.Format ("Sails_Skin_{0}_{1}", name, type);
        }

        public Texture LoadSkin (SailsSkinType type)
        {
            // The Default skin type has no texture, so callers get null without any lookup.
            if (type == SailsSkinType.Default)
            {
                return null;
            }
            Texture texture;
            if (loadedSkins.TryGetValue (type, out texture))
            {
                return texture;
            }
            // On a cache miss the texture is loaded. A missing resource throws rather than caching
            // null, so a later call tries again.
            var path = GetSkinName (type);
            texture = Bootstrapper.ResourcesManager.Load<Texture>(path);
            if (texture == null)
            {
                throw new System.Exception(string.Format ("Skin Texture \"{0}\" Not Found", path));
            }
            loadedSkins.Add (type, texture);
            return texture;
        }

        public void UnloadSkins()
        {
            // Every cached texture is unloaded and the cache cleared, so the next LoadSkin reloads
            // from resources.
            foreach (var i in loadedSkins)
            {
                Resources.UnloadAsset(i.Value);
            }
            loadedSkins.Clear();
        }


        public void LoadBattle ()
        {
            if (resBattle != null)
            {
                return;
            }
            // Single requires exactly one battle prefab whose name equals this ship's name.
            var go = App.ViewData.shipsBattle.Single (x => x.name.Equals (name));
            if (go == null)
            {
                throw new System.Exception(string.Format ("Ship Battle View \"{0}\" Not Found", name));
            }
            resBattle = go.GetComponent<ShipView>();
        }

        public void LoadMenu ()
        {
            if (resMenu != null)
            {
                return;
            }
            // Menu prefabs are matched by the ship name plus a _Menu suffix.
            var go = App.ViewData.shipsMenu.Single(x => x.name.Equals(name + "_Menu"));
            if (go == null)
            {
                throw new System.Exception(string.Format ("Ship Menu View \"{0}\" Not Found", name + "_Menu"));
            }
            resMenu = go.GetComponent<ShipMenuView>();
        }


        public ShipView SpawnBattle (Transform parent)
        {
            LoadBattle();
            // Passing false keeps the prefab's local transform under the parent. Each instance is
            // recorded so that Despawn can tell when the last one goes.
            var view = UnityEngine.Object.Instantiate (resBattle, parent, false).InitInternal (resBattle.name, this);
            battles.Add (view);
            return view;
        }

        public ShipMenuView SpawnMenu (Transform parent)
        {
            LoadMenu();
            var view = UnityEngine.Object.Instantiate (resMenu, parent, false).InitInternal (resMenu.name, this);
            menus.Add (view);
            return view;
        }

        public ShipView Despawn (ShipView view)
        {
            // The view is destroyed even if it was not in the list. The prefab is released only
            // when no battle instances remain; SpawnBattle then loads it again.
            battles.Remove (view);
            UnityEngine.Object.Destroy (view.gameObject);
            if (battles.Count == 0)
            {
                resBattle = null;
                Resources.UnloadUnusedAssets();
            }
            return null;
        }

        public ShipMenuView Despawn (ShipMenuView view)
        {
            // Same release rule as the battle overload, applied to menu instances. Both overloads
            // always return null.
            menus.Remove (view);
            UnityEngine.Object.Destroy (view.gameObject);
            if (menus.Count == 0)
            {
                resMenu = null;
                Resources.UnloadUnusedAssets();
            }
            return null;
        }
    }
}
