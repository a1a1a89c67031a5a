/*
 * A ToggleGroup that raises OnChanged with whichever child Toggle becomes selected; deselection
 * raises nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Toggler : ToggleGroup
{
    public event Action<Toggle> OnChanged = (a) => { };

    protected override void Awake()
    {
        // Only toggles already under this object at Awake get a listener.
        Toggle[] toggles = GetComponentsInChildren<Toggle>();

        for (int s = 0; s < toggles.Length; s++)
        {
            // Copied into a loop-local variable so that each listener captures its own toggle.
            Toggle toggle = toggles[s];

            toggle.onValueChanged.AddListener(delegate(bool selected) {
                if (!selected) return;
                OnChanged(toggle);
            });
        }
    }
}
