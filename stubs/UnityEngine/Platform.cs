// A stand-in for the Unity engine's input, application, stored preferences, resources and the
// social platform's sign-in service, which is not rebuilt: it always signs in and keeps what is reported.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None, Escape }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Set by the host each frame: the fingers on the screen and the keys held.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        // The host has no mouse.
        public static bool GetMouseButtonUp(int button) => false;
        /// <summary>
        /// Always gives zero in this stub, unlike Unity, which gives the pointer's current position
        /// in pixels.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
    }

    public enum SystemLanguage { Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish }

    public static class Application
    {
        public static event Action quitting = delegate { };

        /// <summary>
        /// Only raises quitting and leaves the process running, unlike Unity, where Quit also ends
        /// the player.
        /// </summary>
        public static void Quit() => quitting();

        // The machine's UI language, English where none matches.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                string language = (c.IsNeutralCulture ? c : c.Parent).EnglishName;
                return Enum.TryParse(language, out SystemLanguage found) ? found : SystemLanguage.English;
            }
        }
    }

    /// <summary>Kept in the key=value file PlayerPrefs.txt in the working folder.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save() { File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value)); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>
    /// Reads Resources/ beside the build output: path.txt as a TextAsset, path.prefab as a GameObject.
    /// A prefab file has a line per component: the type's full name, then field=value pairs
    /// (vectors as x,y,z, array elements split by ';'). A loaded prefab is an asset, not in the scene.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(TextAsset))
                return File.Exists(file + ".txt") ? (T)(Object)new TextAsset(File.ReadAllText(file + ".txt")) : null;
            if (!prefabs.TryGetValue(path, out GameObject prefab) && File.Exists(file + ".prefab"))
                prefabs[path] = prefab = Prefab(Path.GetFileName(path), File.ReadAllLines(file + ".prefab"));
            return prefab as T;
        }

        /// <summary>
        /// Does nothing in this stub, so a loaded asset stays in memory and in the prefab cache,
        /// unlike Unity, which unloads the asset.
        /// </summary>
        public static void UnloadAsset(Object asset) { }

        static GameObject Prefab(string name, string[] lines)
        {
            GameObject go = new GameObject(name, false);
            foreach (string line in lines.Where(l => l.Trim().Length > 0))
            {
                string[] parts = line.Trim().Split(' ');
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(parts[0])).First(t => t != null);
                Component c = go.AddComponent((Component)Activator.CreateInstance(type, true));
                foreach (string pair in parts.Skip(1))
                {
                    string[] kv = pair.Split('=');
                    var field = Object.SerializedFields(type).First(f => f.Name == kv[0]);
                    field.SetValue(c, Parse(field.FieldType, kv[1]));
                }
            }
            return go;
        }

        static object Parse(Type type, string s)
        {
            if (type.IsArray)
            {
                string[] items = s.Split(';');
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Parse(type.GetElementType(), items[i]), i);
                return array;
            }
            if (type == typeof(Vector3))
            {
                float[] v = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(v[0], v[1], v[2]);
            }
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }

    public class LocalUser
    {
        public void Authenticate(Action<bool> callback) { callback(true); }
    }

    public static class Social
    {
        public static readonly LocalUser localUser = new LocalUser();
        public static readonly List<string> reports = new List<string>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Report("progress " + achievementID + " " + progress.ToString("0.#", CultureInfo.InvariantCulture) + "%", callback);

        public static void ReportScore(long score, string board, Action<bool> callback) => Report("score " + board + " " + score, callback);

        static void Report(string report, Action<bool> callback)
        {
            reports.Add(report);
            Debug.Log("Social: " + report);
            callback(true);
        }
    }
}
