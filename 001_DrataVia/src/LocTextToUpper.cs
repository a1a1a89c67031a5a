/*
 * Builds the same localized string as LocText and then changes its case. With forceLower set, each
 * space-separated word is title-cased through FirstUpper; otherwise forceUpper upper-cases the
 * whole string.
 */
using UnityEngine;

public class LocTextToUpper : LocText {

    [SerializeField] private bool forceUpper = true;
    [SerializeField] private bool forceLower;

    protected override void UpdateText() {
        if (string.IsNullOrEmpty(key)) {
            Text.text = string.Empty;
            return;
        }
        string s = loc.Get(key);
        if (string.IsNullOrEmpty(s)) {
            Text.text = string.Empty;
            return;
        }
        string _s = "";
        if (tags == null || tags.Length == 0) {
            _s = textBefore + s + textAfter;
        } else {
            _s = string.Format(textBefore + s + textAfter, tags);
        }
        // forceLower is checked first, so with both flags set the result is title case.
        if (forceLower) {
            _s = FirstUpper(_s);
        } else if (forceUpper) {
            _s = _s.ToUpper();
        }
        Text.text = _s;
    }

    /// <summary>
    /// Splits only on single spaces, so "hELLO wORLD" becomes "Hello World". One-letter words are
    /// just upper-cased, and empty pieces from double spaces stay empty.
    /// </summary>
    public static string FirstUpper(string str) {
        string[] ss = str.Split(' ');
        for (int i = 0; i < ss.Length; i++) {
            if (ss[i].Length > 1) {
                ss[i] = ss[i].Substring(0, 1).ToUpper() + ss[i].Substring(1, ss[i].Length - 1).ToLower();
            } else {
                ss[i] = ss[i].ToUpper();
            }
        }
        return string.Join(" ", ss);
    }
}
