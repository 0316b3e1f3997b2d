// Stand-in for the Unity 4 engine (UnityEngine): Time, Application, PlayerPrefs and Input, fed by the Host's frame loop.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Always 1/30 s in this stub, whatever time a frame really took, unlike Unity, which
        /// measures each frame.
        /// </summary>
        public static float deltaTime
        {
            get { return 1f / 30f; }
        }

        public static float time { get; internal set; }

        public static float fixedTime
        {
            // Gives the same value as time here, unlike Unity, where fixedTime is the time of the
            // latest fixed-step update.
            get { return time; }
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }

        public static void LoadLevel(string name)
        {
            Host.LoadLevel(name);
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            Host.HasQuit = true;
        }
    }

    /// <summary>Kept in the file PlayerPrefs.txt in the working directory: one "key\tvalue" a line, ints marked with a leading "i:".</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FileName)
                        ? File.ReadAllLines(FileName).Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1].Replace("\\n", "\n"))
                        : new Dictionary<string, string>();
                }

                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            return Values.TryGetValue(key, out value) && value.StartsWith("i:") ? int.Parse(value.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) && value.StartsWith("s:") ? value.Substring(2) : defaultValue;
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            File.WriteAllLines(FileName, Values.Select(p => p.Key + "\t" + p.Value.Replace("\n", "\\n")));
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Host.Input.mousePosition; }
        }

        public static int touchCount
        {
            get { return Host.Input.touches.Length; }
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 can read as pressed in this stub, unlike Unity, where buttons 1 and 2
            // are read too.
            return button == 0 && Host.Input.mouse;
        }

        public static Touch GetTouch(int index)
        {
            return Host.Input.touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Host.Input.key == key;
        }
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public enum KeyCode
    {
        None,
        Escape
    }
}
