// Stand-in for Unity's Application, Screen, Debug, PlayerPrefs and vector types. The folders come
// from the environment: UNITY_STREAMING_ASSETS (the packaged, read-only files) and
// UNITY_PERSISTENT_DATA (the writable data folder).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string streamingAssetsPath
        {
            get { return Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS"); }
        }

        public static string persistentDataPath
        {
            get { return Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA"); }
        }

        /// <summary>
        /// Only stored in this stub; in Unity it paces the player loop, but here frames advance
        /// only through Engine.Step with a fixed Time.deltaTime.
        /// </summary>
        public static int targetFrameRate { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Only stored in this stub; unlike Unity on a device, setting it keeps no screen awake.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>
    /// The log goes to the console.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + message);
        }

        public static void LogException(Exception exception)
        {
            LogError(exception);
        }
    }

    /// <summary>
    /// Reads what Unity would have stored from UNITY_PERSISTENT_DATA/PlayerPrefs.txt, a line
    /// "key=value" for each key.
    /// </summary>
    public static class PlayerPrefs
    {
        public static int GetInt(string key, int defaultValue = 0)
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] pair = line.Split('=');
                    if (pair.Length == 2 && pair[0].Trim() == key)
                    {
                        return int.Parse(pair[1].Trim());
                    }
                }
            }
            return defaultValue;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }
    }
}
