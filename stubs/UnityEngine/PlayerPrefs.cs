// Stand-in for the Unity engine (UnityEngine): PlayerPrefs (whole numbers, the only ones the game keeps), kept in playerprefs.txt under StandIn.DataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Read from the file on first use and written only by Save; Unity keeps prefs in a
        /// platform store and also writes them when the application quits.
        /// </summary>
        static Dictionary<string, int> sPrefs;

        static string FilePath { get { return Path.Combine(StandIn.DataPath, "playerprefs.txt"); } }
        static Dictionary<string, int> Prefs
        {
            get
            {
                if (sPrefs != null) return sPrefs;
                sPrefs = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length < 3 || p[0] != "i") continue;
                        sPrefs[Unescape(p[1])] = int.Parse(Unescape(p[2]), CultureInfo.InvariantCulture);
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
        internal static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out int i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        internal static void Save()
        {
            if (sPrefs == null) return;
            File.WriteAllLines(FilePath, sPrefs.Select(p =>
                "i\t" + Escape(p.Key) + "\t" + p.Value.ToString(CultureInfo.InvariantCulture)));
        }
        internal static void Reset() { sPrefs = null; }
    }
}
