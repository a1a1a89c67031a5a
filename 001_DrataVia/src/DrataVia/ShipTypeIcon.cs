/*
 * Serializable set of three sprites for left, right and up.
 */
using System;
using UnityEngine;

namespace DrataVia
{
    [Serializable]
    public class ShipTypeIcon
    {
        public Sprite left;
        public Sprite right;
        public Sprite up;
    }
}
