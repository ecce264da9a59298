// Stand-in for Unity's runtime services: Time, Debug, Input, Screen, Application, PlayerPrefs, Resources, assets and audio.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This is fixed at a thirtieth of a second, where Unity measures each frame's real
        /// duration.
        /// </summary>
        public static float deltaTime { get { return 1f / 30f; } }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static bool quiet;
        /// <summary>
        /// Prints to standard output, and prints nothing while quiet is set; Unity writes to its
        /// own console and log.
        /// </summary>
        public static void Log(object message) { if (!quiet) Console.WriteLine(message); }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Screen
    {
        /// <summary>
        /// Always 720 here, where Unity reports the real screen or window width in pixels.
        /// </summary>
        public static int width { get { return 720; } }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>The folder named by HOGLET_DATA, else a default one; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("HOGLET_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Hoglet");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Follows the current culture; English when it names no listed language.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.Name == "zh-TW" || c.Name == "zh-HK" || c.Name.StartsWith("zh-Hant")) return SystemLanguage.ChineseTraditional;
                if (c.TwoLetterISOLanguageName == "zh") return SystemLanguage.ChineseSimplified;
                foreach (SystemLanguage l in Enum.GetValues(typeof(SystemLanguage)))
                    if (l != SystemLanguage.Unknown && c.EnglishName.StartsWith(l.ToString())) return l;
                return SystemLanguage.English;
            }
        }
    }

    /// <summary>Kept in memory and saved to prefs.txt in persistentDataPath, one "key\tvalue" a line.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string File { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        internal static void Reload()
        {
            values = new Dictionary<string, string>();
            if (!System.IO.File.Exists(File)) return;
            foreach (string line in System.IO.File.ReadAllLines(File))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2) values[Unescape(parts[0])] = Unescape(parts[1]);
            }
        }

        static Dictionary<string, string> Values { get { if (values == null) Reload(); return values; } }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char n = s[++i];
                sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n);
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // A value stored as text is read back when it parses as an integer; Unity keeps each
            // value's type, so GetInt on a key set with SetString gives the default there.
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in Values) sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            System.IO.File.WriteAllText(File, sb.ToString());
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing: it prints the clip it would play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public void Play() { if (!Debug.quiet) Console.WriteLine("[audio] play " + (clip == null ? "none" : clip.name) + (loop ? " (loop)" : string.Empty)); }
        public void PlayOneShot(AudioClip shot) { if (!Debug.quiet) Console.WriteLine("[audio] once " + (shot == null ? "none" : shot.name)); }
    }

    /// <summary>
    /// Reads the folder Resources beside the built game: .json/.txt give a TextAsset, .png a Sprite (its rect from
    /// the PNG header), .wav an AudioClip. Missing: null, or an empty array.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? string.Empty);
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
                if (Path.GetFileNameWithoutExtension(file) == name) return LoadFile(file);
            return null;
        }

        /// <summary>
        /// This takes the first file with that name, whatever its kind, and then casts it, so a
        /// same-named file of another kind gives null; Unity's Load&lt;T&gt; looks for an asset of
        /// type T at that path.
        /// </summary>
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string dir = Path.Combine(root, path);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files) if (LoadFile(file) is T t) list.Add(t);
            }
            return list.ToArray();
        }

        static Object LoadFile(string file)
        {
            if (cache.TryGetValue(file, out Object cached)) return cached;
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset = null;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json":
                case ".txt":
                    asset = new TextAsset { text = System.IO.File.ReadAllText(file) };
                    break;
                case ".png":
                    byte[] head = new byte[24];
                    using (FileStream fs = System.IO.File.OpenRead(file)) fs.Read(head, 0, 24);
                    asset = new Sprite { rect = new Rect(0, 0, BigEndian(head, 16), BigEndian(head, 20)) };
                    break;
                case ".wav":
                    asset = new AudioClip();
                    break;
            }
            if (asset != null) { asset.name = name; cache[file] = asset; }
            return asset;
        }

        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
    }
}
