/*
 * Empty ScriptableObject type that adds no fields or behavior.
 */
using UnityEngine;

namespace DrataVia
{
    public class MapConfig : ScriptableObject
    {
    }
}
