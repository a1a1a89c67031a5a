/*
 * Drives a ship whose sails are separate meshes in each LOD. Init groups renderers by their
 * position within a LOD, so sails[i] holds the i-th SkinnedMeshRenderer of every LOD, and the
 * number of groups equals the largest renderer count in any LOD. SetSpeedIndex shows the groups
 * below the index, and the remaining setters and Update forward to every wrapper. DefaultTexture
 * comes from the first renderer found.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrataVia {
    public class ShipSailsSeparated : BaseBehaviour, IShipSails
    {
        public Texture DefaultTexture { get; private set; }

        /// <summary>
        /// Starts at -1 so Init's SetSpeedIndex(0) is applied; at 0 every sail is hidden.
        /// </summary>
        private int speedIndex = -1;
        public int SpeedIndex => speedIndex;

        private List<List<SailsRenderer>> sails = new List<List<SailsRenderer>>();
        
        public IShipSails Init(ShipView view)
        {
            for(var lod = 0; lod < view.lods.childCount; lod++)
            {
                var sailRenderers = view.lods.GetChild(lod).GetComponentsInChildren<SkinnedMeshRenderer>();
                for(var i = 0; i < sailRenderers.Length; i++)
                {
                    if (DefaultTexture == null)
                        DefaultTexture = sailRenderers[i].sharedMaterial.GetTexture(Constants.Shader_MainTex);

                    while (sails.Count < i + 1)
                        sails.Add(new List<SailsRenderer>());

                    // Every wrapper gets level 0 here; which sails show is decided per group by
                    // SetSpeedIndex.
                    sails[i].Add(new SailsRenderer(sailRenderers[i], 0, view.sailsSettings.shapeMin, view.sailsSettings.shapeMax, view.sailsSettings.shapeSpeed));
                }
            }

            SetSpeedIndex(0);

            return this;
        }

        public void SetCutoff(float value)
        {
            for (var i = 0; i < sails.Count; i++)
            {
                for (var j = 0; j < sails[i].Count; j++)
                {
                    sails[i][j].SetCutoff(value);
                }
            }
        }

        public void SetTexture(Texture tex)
        {
            for (var i = 0; i < sails.Count; i++)
            {
                for (var j = 0; j < sails[i].Count; j++)
                {
                    sails[i][j].SetTexture(tex);
                }
            }
        }

        public void SetColor(Color sailsColor)
        {
            for (var i = 0; i < sails.Count; i++)
            {
                for (var j = 0; j < sails[i].Count; j++)
                {
                    sails[i][j].Renderer.material.color = sailsColor;
                }
            }
        }

        /// <summary>
        /// Group i shows when the index exceeds i, e.g. index 2 shows the first two sails of every
        /// LOD and hides the rest.
        /// </summary>
        public void SetSpeedIndex(int set)
        {
            if (speedIndex == set)
                return;
            speedIndex = set;
            for (var i = 0; i < sails.Count; i++)
            {
                for (var j = 0; j < sails[i].Count; j++)
                {
                    sails[i][j].SetEnabled(speedIndex > i);
                }
            }
        }

        public void Update()
        {
            for (var i = 0; i < sails.Count; i++)
            {
                for (var j = 0; j < sails[i].Count; j++)
                {
                    sails[i][j].Update();
                }
            }
        }
    }
}
