/*
 * Parses a tab-separated table into per-language dictionaries and serves the current language's
 * strings. The header row names the languages in columns 1..n, and the first of them is the
 * default. Each later row holds a key followed by one value per language. After parsing, Load
 * picks a language from PlayerPrefs or the system language. SetLanguage stores the choice and
 * raises OnChanged, which LocText listens to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : BaseObj {

    public const string PlayerPrefsKey = "localization_language";

    private LangData data;
    private LangData defData;
    private Dictionary<LocLang, LangData> langs;

    public LocLang Language { get; private set; }
    public LocLang DefLang { get; private set; }

    /// <summary>
    /// Starts with an empty handler, so OnChanged() can be raised without a null check.
    /// </summary>
    public event Action OnChanged = () => { };

    public bool HasLanguage(LocLang lang) {
        return langs.ContainsKey(lang);
    }

    public void Load(string data) {
        langs = new Dictionary<LocLang, LangData>();
        string[] lines = data.Split('\n');

        string[] header = lines[0].Split('\t');

        List<LangData> localizations = new List<LangData>();
        LocLang lang;
        for (int i = 1; i < header.Length; i++) {
            try {
                // Hyphens are removed and case is ignored, so a header "en-US" is parsed as
                // "enUS".
                lang = (LocLang)Enum.Parse(typeof(LocLang), header[i].Replace("-", string.Empty), true);
            } catch (Exception) {
                throw new Exception(string.Format("Unknown Language Name \"{0}\" In Localization Data: \"{1}\"", header[i], lines[0]));
            }
            // The index is the column minus one, which is why row cell j goes to localizations[j -
            // 1].
            LangData loc = new LangData(i - 1, lang);
            // A repeated language column throws from Dictionary.Add.
            langs.Add(lang, loc);
            localizations.Add(loc);
            if (i == 1) {
                DefLang = lang;
                defData = loc;
            }
        }

        for (int i = 1; i < lines.Length; i++) {
            string line = lines[i];
            // Rows starting with "#" or "::" are comments, and a row with an empty first cell is
            // skipped.
            if (line.StartsWith("#") || line.StartsWith("::")) {
                continue;
            }
            string[] cue = line.Split('\t');
            if (cue.Length == 0 || string.IsNullOrEmpty(cue[0])) {
                continue;
            }
            // A language with no cell in a row simply lacks that key, and Get then falls back to
            // the default language.
            for (int j = 1; j < cue.Length; j++) {
                localizations[j - 1].AddCue(cue[0], cue[j]);
            }
        }

        // The stored value, or -1 when nothing is stored, is cast to LocLang. Only LocLang.unknown
        // triggers the system-language choice.
        LocLang toSet = (LocLang)PlayerPrefs.GetInt(PlayerPrefsKey, -1);
        if (toSet == LocLang.unknown) {
            if (Application.systemLanguage == SystemLanguage.Chinese) {
                toSet = LocLang.zhs;
            } else {
                // This cast relies on LocLang sharing SystemLanguage numbers.
                toSet = (LocLang)Application.systemLanguage;
            }
            // A language with no column, Chinese included, falls back to the default language.
            if (!langs.ContainsKey(toSet)) {
                toSet = DefLang;
            }
        }
        // A stored language whose column is no longer present makes SetLanguage throw.
        SetLanguage(toSet);
    }

    public void SetLanguage(LocLang lang) {
        // Selecting the current language again neither rewrites PlayerPrefs nor raises OnChanged.
        if (Language == lang) {
            return;
        }
        if (!langs.TryGetValue(lang, out LangData loc)) {
            throw new Exception(string.Format("Localization Language Not Found \"{0}\"", lang));
        }
        Language = lang;
        data = loc;
        // The choice is saved, so the next Load restores it.
        PlayerPrefs.SetInt(PlayerPrefsKey, (int)Language);
        Debug.LogFormat("Language \"{0}\"", Language);
        OnChanged();
    }

    /// <summary>
    /// Returns an empty string before Load. Otherwise it tries the current language, then the
    /// default language with a warning, then returns an empty string with a warning, which LocText
    /// shows as blank text.
    /// </summary>
    public string Get(string key) {
        if (langs == null) {
            return string.Empty;
        }
        if (data.cues.TryGetValue(key, out CueData cue)) {
            return cue.value;
        } else if (defData.cues.TryGetValue(key, out cue)) {
            Debug.LogWarningFormat("Localization Replaced With Default Language \"{0}\"", key);
            return cue.value;
        } else {
            Debug.LogWarningFormat("Localization Not Found Key \"{0}\"", key);
            return string.Empty;
        }
    }

    #region INNER_CLASSES

    private class LangData {

        public int index;
        public LocLang lang;
        public Dictionary<string, CueData> cues = new Dictionary<string, CueData>();

        public LangData(int index, LocLang lang) {
            this.index = index;
            this.lang = lang;
        }

        public void AddCue(string key, string val) {
            // A repeated key within one language throws from Dictionary.Add.
            cues.Add(key, new CueData(key, val));
        }

    }

    private class CueData {

        public string key;
        public string value;

        public CueData(string key, string value) {
            this.key = key;
            // The two characters backslash and n in the table become a real line break.
            this.value = value.Replace("\\n", "\n");
        }

    }

    #endregion
}
