/*
 * A menu ship model that swaps sail skins and flags and hands itself back to its view data when
 * done. Awake gathers the sail renderers under lods and the flag renderers under flags, and keeps
 * the first sail's texture as the default skin. InitInternal names, resets and enables the
 * instance; SetFoamParent may move the foam elsewhere, and Deinit disables the model, returns the
 * foam under this transform and despawns through viewData.
 */
using System.Collections.Generic;
using UnityEngine;


namespace DrataVia
{
    public class ShipMenuView : BaseBehaviour
    {
        public Transform lods;
        public Transform guns;
        public Transform sails;
        public Transform hulls;
        public Transform flags;
        public Transform foam;


        public float camFrontDist = 40;
        public float shipHeightMax = 35;
        public Vector3 pivotOffset = new Vector3(0, 0, -3.5f);

        private List<SkinnedMeshRenderer> sailsRenderers = new List<SkinnedMeshRenderer>();
        private List<SkinnedMeshRenderer> flagsRenderers = new List<SkinnedMeshRenderer>();

        private Texture defaultSailsSkin;

        private ShipViewData viewData;

        private void Awake()
        {
            lods.GetComponentsInChildren(true, sailsRenderers);
            flags.GetComponentsInChildren(true, flagsRenderers);

            // Needs at least one SkinnedMeshRenderer under lods, inactive ones included.
            defaultSailsSkin = sailsRenderers[0].sharedMaterial.GetTexture(Constants.Shader_MainTex);

        }

        public ShipMenuView InitInternal(string name, ShipViewData viewData)
        {
            this.name = name;
            this.viewData = viewData;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            Enable();
            return this;
        }

        public ShipMenuView SetFoamParent(Transform foamParent)
        {
            // The true flag keeps the foam's world position and rotation while it changes parent.
            foam.SetParent(foamParent, true);
            return this;
        }


        public ShipMenuView Deinit()
        {
            Disable();
            foam.SetParent(transform, false);
            foam.localPosition = Vector3.zero;
            foam.localRotation = Quaternion.identity;
            return viewData.Despawn(this);
        }

        /// <summary>
        /// Falls back to the default texture for the Default skin or when viewData reports
        /// LackSkins. Reading material gives each renderer its own copy, so other users of the
        /// shared material keep their texture.
        /// </summary>
        public void SetSailsSkin(SailsSkinType skin)
        {
            Texture skinTexture;
            if (skin == SailsSkinType.Default || viewData.LackSkins)
                skinTexture = defaultSailsSkin;
            else
                skinTexture = viewData.LoadSkin(skin);
            for (int i = 0; i < sailsRenderers.Count; i++)
            {
                sailsRenderers[i].material.SetTexture(Constants.Shader_MainTex, skinTexture);
            }
        }

        public void SetFlag(FlagType flag)
        {
            for (int i = 0; i < flagsRenderers.Count; i++)
            {
                App.ViewData.FillMaterialFlag(flagsRenderers[i].material, flag);
            }
        }
    }
}
