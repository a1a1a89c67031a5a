/*
 * Visual side of a ship prefab. Awake collects sail and hull colliders and flag renderers, tags
 * the colliders, empties the fire places and picks a combined or a separated sails component.
 * InitInternal names and places the view and stores the ShipViewData that later despawns it. Init
 * binds the colliders to a Ship and resets fires and sails, and Deinit unbinds them and returns
 * the view through viewData. Between these calls, SetHullsRatio keeps burning fire effects in line
 * with hull damage, while the sails and flag setters update cutoff, texture and flag materials.
 * Every fire-place index is either in freeFires or owned by one fire effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using Warship.PhotonPlugin.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DrataVia
{
    [Serializable]
    public class SailsViewSettings
    {
        public bool combined;
        public float shapeMin;
        public float shapeMax = 100f;
        public float shapeSpeed = 100f;
        /// <summary>
        /// x is the sails cutoff at full sails (ratio 1), and y is the cutoff at ratio 0.
        /// </summary>
        public Vector2 cutoffRange = new Vector2(0f, 0.99f);
    }

    public class ShipView : BaseBehaviour
    {
        public Transform lods;
        public Transform guns;
        public Transform sails;
        public Transform hulls;
        public Transform flags;
        public Transform indicatorSails;
        public Transform indicatorHulls;
        public SailsViewSettings sailsSettings;

        public float camFrontDist = 40;
        public float shipHeightMax = 35;
        public float pivotOffset = 3.5f;
        public float tiltMax = 10;
        public float tiltSpeed = 1;

        public Transform firePlaces;
        public Transform foam;

        public ShipCategory deathCategory;
        
        public IShipSails ShipSails { get; private set; }

        public CapsuleCollider Capsule { get; private set; }

        /// <summary>
        /// Captured in Awake so that SetSailsSkin can fall back to it.
        /// </summary>
        private Texture defaultSailsSkin;

        private List<ShipCollider> sailsColliders = new List<ShipCollider>();
        private List<ShipCollider> hullsColliders = new List<ShipCollider>();
        
        /// <summary>
        /// Indices of firePlaces children with no fire on them. Init refills this with every index.
        /// </summary>
        private List<int> freeFires = new List<int>();
        /// <summary>
        /// Burning fires. Each one stores its place index so that putting it out can return that
        /// index to freeFires.
        /// </summary>
        private List<ShipFireEffect> fireEffects = new List<ShipFireEffect>();

        private List<SkinnedMeshRenderer> flagsRenderers = new List<SkinnedMeshRenderer>();

        private ShipViewData viewData;
        
        private void Awake()
        {
            Capsule = GetComponentInChildren<CapsuleCollider>();
            sails.GetComponentsInChildren(sailsColliders);
            hulls.GetComponentsInChildren(hullsColliders);
            flags.GetComponentsInChildren(flagsRenderers);
            foreach (var c in sailsColliders)
            {
                c.SetPartType(PartType.Sail);
                c.SetTriggers(true);
            }
            foreach (var h in hullsColliders)
            {
                h.SetPartType(PartType.Hull);
                h.SetTriggers(true);
            }

            for (int i = 0; i < firePlaces.childCount; i++)
            {
                // Detaches each child before Destroy because Destroy only takes effect at the end
                // of the frame. Without detaching, childCount would not drop and this loop would
                // never end.
                while(firePlaces.GetChild(i).childCount > 0)
                {
                    Transform firePlace = firePlaces.GetChild(i).GetChild(0);
                    
                    firePlace.SetParent(null);
                    Destroy(firePlace.gameObject);
                }
                
                firePlaces.GetChild(i).gameObject.SetActive(true);
            }

            // combined is read only here, so changing it after Awake has no effect on which sails
            // component is used.
            if (sailsSettings.combined)
            {
                ShipSails = gameObject.AddComponent<ShipSailsCombined>().Init(this);
            }
            else
            {
                ShipSails = gameObject.AddComponent<ShipSailsSeparated>().Init(this);
            }

            defaultSailsSkin = ShipSails.DefaultTexture;
        }

        public ShipView InitInternal(string name, ShipViewData viewData)
        {
            // base.name is needed because the parameter named name hides the inherited property.
            base.name = name;
            this.viewData = viewData;

            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            
            Enable();

            return this;
        }

        public ShipView Init(Ship ship)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            
            // Turns back on the objects that SetSinking hides.
            foam.gameObject.SetActive(true);
            flags.gameObject.SetActive(true);
            firePlaces.gameObject.SetActive(true);

            foreach (var c in sailsColliders)
            {
                c.SetShip(ship);
            }
            foreach (var h in hullsColliders)
            {
                h.SetShip(ship);
            }
            
            // Marks every fire place free. This assumes no fire effects are left over, which
            // Deinit ensures by clearing fireEffects.
            freeFires.Clear();
            if (firePlaces != null)
            {
                for (int i = 0; i < firePlaces.childCount; i++)
                {
                    freeFires.Add(i);
                }
            }

            // Starts with full sails, which gives cutoff cutoffRange.x.
            SetSailsRatio(1f);
            
            return this;
        }

        public void SetSinking()
        {
            foam.gameObject.SetActive(false);
            flags.gameObject.SetActive(false);
            firePlaces.gameObject.SetActive(false);
        }

        public ShipView Deinit()
        {
            // In the map menu the view is left untouched and null is returned instead of a despawn
            // result.
            if (App.IsMapMenu)
            {
                return null;
            }
            
            Disable();

            foreach (var c in sailsColliders)
            {
                c.SetShip(null);
            }
            foreach (var h in hullsColliders)
            {
                h.SetShip(null);
            }

            foreach (var e in fireEffects)
            {
                e.Deinit();
            }
            fireEffects.Clear();
            
            // Hands the view back to the ShipViewData given in InitInternal and passes on its
            // return value.
            return viewData.Despawn(this);
        }

        public void SetHullsRatio(float ratio)
        {
            if (firePlaces == null)
            {
                return;
            }
            
            // Places missing from freeFires are burning, so this gives the current fire count.
            var currentFiresCount = firePlaces.childCount - freeFires.Count;
            var newFiresCount = currentFiresCount;
            // A ratio of about 0 keeps the current count, so fires change only for ratios above
            // zero.
            if (!Mathf.Approximately(ratio, 0))
            {
                var snapUnit = 1f / (firePlaces.childCount + 1);
                // With 4 fire places, snapUnit is 0.2. Ratio 0.5 gives floor(0.5 / 0.2) = 2 fires,
                // ratio 0.1 gives floor(4.5) = 4, and ratio 1 gives 0. Because ratio is clamped
                // and above zero, the count never exceeds childCount.
                newFiresCount = Mathf.FloorToInt((1f - Mathf.Clamp01(ratio)) / snapUnit);
            }
            if (newFiresCount == currentFiresCount)
            {
                return;
            }
            
            if (newFiresCount > currentFiresCount)
            {
                var needFires = newFiresCount - currentFiresCount;
                // Throws rather than placing fewer fires than asked for.
                if (needFires > freeFires.Count)
                {
                    throw new Exception(
                        $"Not Enough Free Places For Fire: Needed {needFires} Free {freeFires.Count} Ratio {ratio} Ship prefabname {name}");
                }
                
                for (int i = 0; i < needFires; i++)
                {
                    // Places are picked at random and removed from freeFires, so no place holds
                    // two fires.
                    var placeIdx = freeFires.RandomElement();
                    freeFires.Remove(placeIdx);

                    var fire = App.ViewData.Effects.SpawnHullsFire(firePlaces.GetChild(placeIdx));
                    fire.SetFirePlace(placeIdx);
                    fireEffects.Add(fire);
                }   
            }
            else
            {
                var needToExtinguish = currentFiresCount - newFiresCount;
                if (needToExtinguish > fireEffects.Count)
                {
                    throw new Exception($"Not Enough Used Places to Extinguish: Needed {needToExtinguish} Used {fireEffects.Count} Ratio {ratio}");
                }
                
                for (int i = 0; i < needToExtinguish; i++)
                {
                    // Puts out a random burning fire and returns its place index to the free pool
                    // before deinitializing it.
                    var fire = fireEffects.RandomElement();
                    freeFires.Add(fire.FirePlace);
                    fireEffects.Remove(fire);
                    fire.Deinit();
                }
            }
        }
        
        public void SetSailsRatio(float ratio)
        {
            // ratio 1 gives cutoffRange.x. With the default range 0 to 0.99, ratio 0.25 gives
            // Lerp(0, 0.99, 0.75) = 0.7425.
            var cutoffLerp = 1f - Mathf.Clamp01(ratio);
            var cutoff = Mathf.Lerp(sailsSettings.cutoffRange.x, sailsSettings.cutoffRange.y, cutoffLerp);

            ShipSails.SetCutoff(cutoff);
        }

        public void SetSailsSkin(SailsSkinType skin)
        {
            Texture texture;

            // The Default skin, or a viewData without skins, uses the texture captured in Awake.
            // Any other skin is loaded through viewData.
            if (skin == SailsSkinType.Default || viewData.LackSkins)
            {
                texture = defaultSailsSkin;
            }
            else
            {
                texture = viewData.LoadSkin(skin);
            }

            ShipSails.SetTexture(texture);
        }
        
        public void SetFlag(FlagType flag)
        {
            for (var i = 0; i < flagsRenderers.Count; i++)
            {
                // Renderer.material gives each renderer its own material instance, so every flag
                // is filled separately.
                App.ViewData.FillMaterialFlag(flagsRenderers[i].material, flag);
            }
        }
    }
}
