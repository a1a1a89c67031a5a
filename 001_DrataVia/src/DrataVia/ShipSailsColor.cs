/*
 * Serializable sail colour entry holding a colour, a sail skin type and a default flag, each read
 * through a getter. The name is serialized but has no getter.
 */
using System;
using UnityEngine;


namespace DrataVia
{
    [Serializable]
    public class ShipSailsColor
    {
        [SerializeField]
        private string name;
        [SerializeField]
        private Color color;
        [SerializeField]
        private SailsSkinType sailsType;
        [SerializeField]
        private bool isDefault;


        public Color Color { get { return color; } }
        public SailsSkinType SailsType { get { return sailsType; } }
        public bool IsDefault { get { return isDefault; } }

        /// <summary>
        /// A new instance is white, uses the Default skin type and is flagged default until
        /// serialized values overwrite it.
        /// </summary>
        public ShipSailsColor()
        {
            name = "Defaul";
            color = Color.white;
            sailsType = SailsSkinType.Default;
            isDefault = true;
        }
    }
}
