// Stand-in for Unity (not the engine): the device and its globals. Touches and the accelerometer
// are set by the host each frame; a phone has no mouse or keyboard. Time, Screen, Application,
// SystemInfo, PlayerPrefs (kept in a file), Debug (to the console) and Random.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Touch[] touches { get; set; } = new Touch[0];
        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; set; }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetKeyDown(string name)
        {
            return false;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; }

        // The host ends the app itself ("quit"); no back key reaches this stand-in.
        public static void Quit()
        {
        }
    }

    public static class SystemInfo
    {
        // A setting: DEVICE_ID in the environment, else this device's own.
        public static string deviceUniqueIdentifier { get; set; } = Environment.GetEnvironmentVariable("DEVICE_ID") ?? "3F9A27C4E1B8";
    }

    public static class iPhoneKeyboard
    {
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
    }

    // Kept in a file, as the device keeps them: read when first used, written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;

        // A setting: PLAYER_PREFS_FILE in the environment, else playerprefs.txt in the working directory.
        public static string file { get; set; } = Environment.GetEnvironmentVariable("PLAYER_PREFS_FILE") ?? "playerprefs.txt";

        static Dictionary<string, int> Ints
        {
            get
            {
                if (ints == null)
                {
                    ints = new Dictionary<string, int>();
                    foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                    {
                        string[] keyValue = line.Split('=');
                        ints[keyValue[0]] = int.Parse(keyValue[1]);
                    }
                }
                return ints;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Ints[key] = value;
            Write();
        }

        public static void DeleteAll()
        {
            Ints.Clear();
            Write();
        }

        static void Write()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in ints)
            {
                lines.Add(kv.Key + "=" + kv.Value);
            }
            File.WriteAllLines(file, lines);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }
    }
}
