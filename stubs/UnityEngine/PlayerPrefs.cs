// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in playerprefs.txt under StandIn.DataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> sPrefs;

        static string FilePath { get { return Path.Combine(StandIn.DataPath, "playerprefs.txt"); } }
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (sPrefs != null) return sPrefs;
                sPrefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length < 3) continue;
                        string key = Unescape(p[1]), value = Unescape(p[2]);
                        if (p[0] == "i") sPrefs[key] = int.Parse(value, CultureInfo.InvariantCulture);
                        else if (p[0] == "f") sPrefs[key] = float.Parse(value, CultureInfo.InvariantCulture);
                        else sPrefs[key] = value;
                    }
                return sPrefs;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void Save()
        {
            if (sPrefs == null) return;
            File.WriteAllLines(FilePath, sPrefs.Select(p =>
                (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Escape(p.Key) + "\t" +
                Escape(System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }
        internal static void Reset() { sPrefs = null; }
    }
}
