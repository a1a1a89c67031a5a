/*
 * One named setting stored as a string in Unity PlayerPrefs, with typed views over it. The
 * constructor reads the stored string or falls back to the given default without writing it. Each
 * Set method updates the cached string and writes it to PlayerPrefs at once. The getters parse the
 * cached string on every read and return 0 when it does not parse.
 */
using System;
using UnityEngine;

namespace DrataVia
{
    public class SettingVar
    {
        private string def = string.Empty;
        private string val = string.Empty;

        public SettingVar(string name, string value)
        {
            this.Name = name;
            def = value;
            // This only reads, so IsSet stays false until a Set, Reset or Save call writes the
            // key, even though Str already returns the default.
            val = UnityEngine.PlayerPrefs.GetString(this.Name, def);
        }

        public SettingVar(string name, bool value)
        {
            this.Name = name;
            // Booleans are stored as "1" and "0". Bool treats any string that parses to a nonzero
            // int as true, and anything unparsable, such as "true", as false.
            def = (value) ? "1" : "0";
            val = UnityEngine.PlayerPrefs.GetString(this.Name, def);
        }

        public SettingVar(string name, int value)
        {
            this.Name = name;
            def = value.ToString();
            val = UnityEngine.PlayerPrefs.GetString(this.Name, def);
        }

        public SettingVar(string name, float value)
        {
            this.Name = name;
            // float.ToString and float.TryParse both use the current culture, so a value written
            // with one culture's decimal separator may not parse under another culture.
            def = value.ToString();
            val = UnityEngine.PlayerPrefs.GetString(this.Name, def);
        }

        public SettingVar(string name, long value)
        {
            this.Name = name;
            def = value.ToString();
            val = UnityEngine.PlayerPrefs.GetString(this.Name, def);
        }

        /// <summary>
        /// Dates are stored as their Ticks count. DateTimeLocal and DateTimeUTC only attach a Kind
        /// to those ticks and do not convert between time zones.
        /// </summary>
        public SettingVar(string name, DateTime dateTime) : this(name, dateTime.Ticks) {}

        public string Name      { get; private set; }
        public string Str       { get { return val; } }
        public bool Bool        { get { return (Int != 0 ) ? true : false; } }
        public int Int          { get { int res = 0; if (int.TryParse(val, out res))   return res; return 0; } }
        public long Long        { get { long res = 0; if (long.TryParse(val, out res)) return res; return 0; } }
        public float Float      { get { float res = 0f; if (float.TryParse(val, out res)) return res; return 0f; } }
        public DateTime DateTimeLocal  { get { return new DateTime(Long, DateTimeKind.Local); } }
        public DateTime DateTimeUTC  { get { return new DateTime(Long, DateTimeKind.Utc); } }
        public bool IsSet       { get { return UnityEngine.PlayerPrefs.HasKey(Name); } }
        public bool NotSet      { get { return !IsSet;                              } }

        public void Reset()
        {
            val = def;
            UnityEngine.PlayerPrefs.SetString(Name, val);
        }

        public void SetStr(string _val)
        {
            val = _val;
            UnityEngine.PlayerPrefs.SetString(Name, val);
        }

        public void SetBool(bool _val)
        {
            val = (_val) ? "1" : "0";
            UnityEngine.PlayerPrefs.SetString(Name, val);
        }

        public void SetInt(int _val)
        {
            val = _val.ToString();
            UnityEngine.PlayerPrefs.SetString(Name, val);
        }

        public void SetLong(long _val)
        {
            val = _val.ToString();
            UnityEngine.PlayerPrefs.SetString(Name, val);
        }

        public void SetFloat(float _val)
        {
            val = _val.ToString();
            UnityEngine.PlayerPrefs.SetString(Name, val);
        }

        public void SetDateTime(DateTime dateTime)
        {
            SetLong(dateTime.Ticks);
        }

        public void Save()
        {
            UnityEngine.PlayerPrefs.SetString(Name, val);
        }

        public void Increment()
        {
            // An unparsable stored value counts as 0, so Increment turns it into "1".
            SetInt(Int + 1);
        }

        public void Decrement()
        {
            SetInt(Int - 1);
        }
    }
}
