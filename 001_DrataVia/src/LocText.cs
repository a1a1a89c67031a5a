/*
 * Keeps a UI Text component showing a localized string. The key is looked up in a Localization
 * instance, wrapped in textBefore/textAfter and, when tags are set, formatted with them. The text
 * is rebuilt whenever the key or tags change or the Localization raises OnChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LocText : BaseBehaviour {

    /// <summary>
    /// An empty key blanks the text, and Awake replaces an empty key with the GameObject's name.
    /// </summary>
    [SerializeField] protected string key;
    [SerializeField] protected string[] tags;
    [SerializeField] protected bool isBootstrapperLoc;

    [SerializeField] protected string textBefore = "";
    [SerializeField] protected string textAfter = "";

    protected Localization loc;

    private Text text;
    protected Text Text {
        get {
            if (text == null) {
                text = GetComponent<Text>();
            }
            return text;
        }
    }

    public virtual void SetKey(string key, params string[] tags) {
        this.key = key;
        this.tags = tags;
        UpdateText();
    }

    public void SetKey(string key) {
        this.key = key;
        UpdateText();
    }

    public void SetTags(params string[] tags) {
        this.tags = tags;
        UpdateText();
    }

    protected virtual void UpdateText() {
        if (string.IsNullOrEmpty(key)) {
            Text.text = string.Empty;
            return;
        }
        string s = loc.Get(key);
        if (string.IsNullOrEmpty(s)) {
            Text.text = string.Empty;
            return;
        }
        if (tags == null || tags.Length == 0) {
            Text.text = textBefore + s + textAfter;
            return;
        }
        // The format string includes textBefore and textAfter, so braces in them also act as
        // placeholders. For example, the value "Level {0}" with tags ["3"] shows "Level 3".
        Text.text = string.Format(textBefore + s + textAfter, tags);
    }

    #region UNITY_EVENTS

    private void Awake() {
        if (Text == null) {
            throw new Exception(string.Format("Text Component Not Found in Loc Text Object \"{0}\"", name));
        }
        if (isBootstrapperLoc) {
            loc = Bootstrapper.Instance.loc;
        } else {
            loc = Boot.Localization;
        }
        // This subscription is removed in OnDestroy, so a destroyed label is not updated on later
        // language changes.
        loc.OnChanged += UpdateText;
        SetKey(string.IsNullOrEmpty(key) ? name : key, tags);
    }

    private void OnDestroy() {
        // Awake throws before subscribing when there is no Text, so there is nothing to
        // unsubscribe.
        if (Text == null) {
            return;
        }
        loc.OnChanged -= UpdateText;
    }

    #endregion
}
