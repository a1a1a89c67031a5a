/*
 * Declares a MonoBehaviour with no fields or methods of its own.
 */
using Common;
using UnityEngine;
using Warship.Models.State;

namespace DrataVia
{
    public class Finish5x5GameBehaviour : MonoBehaviour
    {

    }
}
