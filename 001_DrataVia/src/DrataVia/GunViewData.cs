/*
 * Serializable, read-only record pairing a name with an icon sprite and a GunView. Its fields are
 * filled only by Unity serialization and read through getters.
 */
using System;
using UnityEngine;


namespace DrataVia
{
    [Serializable]
    public class GunViewData
    {
        [SerializeField]
        private string name;
        [SerializeField]
        private Sprite icon;
        [SerializeField]
        private GunView view;


        public string Name { get { return name; } }
        public Sprite Icon { get { return icon; } }
        public GunView View { get { return view; } }
    }
}
