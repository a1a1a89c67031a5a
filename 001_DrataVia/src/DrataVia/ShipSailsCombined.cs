/*
 * Drives a ship whose sails sit in one mesh per LOD. Init takes the first SkinnedMeshRenderer of
 * each LOD child and wraps it three times, once per speed level, so sails[level] holds one
 * SailsRenderer per LOD. SetSpeedIndex enables the levels below the index, while SetCutoff,
 * SetTexture, SetColor and Update forward to every wrapper. DefaultTexture is the texture of the
 * first LOD's sail.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrataVia {
    public class ShipSailsCombined : BaseBehaviour, IShipSails
    {
        public Texture DefaultTexture { get; private set; }
        private const int MaxSpeed = 3;

        /// <summary>
        /// Starts at -1 so the SetSpeedIndex(0) call in Init is not skipped by the equality check;
        /// index 0 leaves every level disabled.
        /// </summary>
        private int speedIndex = -1;
        public int SpeedIndex => speedIndex;

        
        private List<List<SailsRenderer>> sails = new List<List<SailsRenderer>>();
        
        public IShipSails Init(ShipView view)
        {
            for(var lod = 0; lod < view.lods.childCount; lod++)
            {
                var sail = view.lods.GetChild(lod).GetComponentInChildren<SkinnedMeshRenderer>();

                if (DefaultTexture == null)
                    DefaultTexture = sail.sharedMaterial.GetTexture(Constants.Shader_MainTex);

                // Each wrapper on the same renderer gets its level i; the while loop grows the
                // outer list only on the first LOD.
                for(var i = 0; i < MaxSpeed; i++)
                {
                    while (sails.Count < i + 1)
                        sails.Add(new List<SailsRenderer>());

                    sails[i].Add(new SailsRenderer(sail, i, view.sailsSettings.shapeMin, view.sailsSettings.shapeMax, view.sailsSettings.shapeSpeed));
                }
            }

            SetSpeedIndex(0);

            return this;

        }

        public void SetCutoff(float value)
        {
            for(var i = 0; i < sails.Count; i++)
            {
                for(var j = 0; j < sails[i].Count; j++)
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
            for(var i = 0; i < sails.Count; i++)
            {
                for(var j = 0; j < sails[i].Count; j++)
                {
                    sails[i][j].Renderer.material.color = sailsColor;
                }
            }
        }

        /// <summary>
        /// Level i is enabled when the index exceeds i: index 2 shows levels 0 and 1, index 3 or
        /// more shows all three.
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
            for(var i = 0; i < sails.Count; i++)
            {
                for(var j = 0; j < sails[i].Count; j++)
                {
                    sails[i][j].Update();
                }
            }
        }
    }
}
