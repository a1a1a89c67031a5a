/*
 * Serializable pairing of a name with an array of sprites.
 */
using System;
using UnityEngine;


namespace DrataVia
{
    [Serializable]
    public class ChestUIStates
    {
        public string name;
        public Sprite[] icon;
    }
}
