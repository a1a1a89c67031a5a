/*
 * Serializable pairing of a name with a single sprite.
 */
using System;
using UnityEngine;


namespace DrataVia
{
    [Serializable]
    public class NamedIcon
    {
        public string name;
        public Sprite icon;
    }
}
