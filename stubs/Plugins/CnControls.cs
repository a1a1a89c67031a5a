// Stands in for CnControls (CnControls.CnInputManager), the on-screen sticks and buttons: input that the start or a test sets, as UnityEngine.Input is set.
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        /// <summary>The axes' values by name (0 for one not set).</summary>
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        /// <summary>The buttons held.</summary>
        public static readonly HashSet<string> Buttons = new HashSet<string>();
        /// <summary>The buttons pressed this frame; whoever sets them clears them, as with Input.KeysDown.</summary>
        public static readonly HashSet<string> ButtonsDown = new HashSet<string>();

        public static void SetButton(string buttonName, bool held)
        {
            if (held) Buttons.Add(buttonName);
            else Buttons.Remove(buttonName);
        }

        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out var value) ? value : 0f;
        public static bool GetButton(string buttonName) => Buttons.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => ButtonsDown.Contains(buttonName);
    }
}
