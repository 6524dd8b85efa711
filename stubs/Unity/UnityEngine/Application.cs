// Stand-in for Unity's Application, Time and QualitySettings (see README). Time is simulated:
// every frame lasts 1/60 s.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        // The product name Unity puts in the default persistentDataPath.
        private const string productName = "ぺこらの大冒険 Mini";

        public static string persistentDataPath
        {
            get
            {
                if (!string.IsNullOrEmpty(UnityPlayer.PersistentDataPath))
                    return UnityPlayer.PersistentDataPath;
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (!string.IsNullOrEmpty(env))
                    return env;
                string home = Environment.GetEnvironmentVariable("HOME") ?? "";
                return Path.Combine(home, ".config", "unity3d", "DefaultCompany", productName);
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Quits at the end of the current frame.</summary>
        public static void Quit()
        {
            PlayerLoop.s_QuitRequested = true;
        }
    }

    public class Time
    {
        public static float deltaTime => PlayerLoop.FrameTime * PlayerLoop.s_TimeScale;

        public static float time => (float)PlayerLoop.s_Time;

        public static float unscaledTime => (float)PlayerLoop.s_RealTime;

        public static int frameCount => PlayerLoop.s_FrameCount;

        public static float timeScale
        {
            get { return PlayerLoop.s_TimeScale; }
            set { PlayerLoop.s_TimeScale = value; }
        }
    }

    public sealed class QualitySettings : Object
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
