/*
 * Declares a Unity component with no fields or methods.
 */
using UnityEngine;

namespace DrataVia
{
    public class ArrowsPanel : MonoBehaviour
    {
    }
}
