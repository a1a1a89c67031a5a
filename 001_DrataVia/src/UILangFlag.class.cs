/*
 * Language-choice toggle that shows togglableContent when on and untogglableContent when off,
 * reacting to the Toggle's change event; either object may be left unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILangFlag : BaseUI
{
    [SerializeField] LocLang language = LocLang.unknown;
    public LocLang Language { get { return language; } }
    [SerializeField] GameObject togglableContent;
    [SerializeField] GameObject untogglableContent;
    Toggle toggle;

    private void Awake()
    {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(UpdateState);
    }
    void UpdateState(bool val)
    {
        if (togglableContent != null)
            togglableContent.SetActive(val);
        if (untogglableContent != null)
            untogglableContent.SetActive(!val);
    }
    public bool IsOn { get { return toggle.isOn; } set { toggle.isOn = value; } }
    /// <summary>
    /// Sets the toggle and also refreshes the content directly, so the visuals match even when the
    /// value is unchanged and no change event fires.
    /// </summary>
    public bool SetOn { set { toggle.isOn = value; UpdateState(toggle.isOn); } }
}
