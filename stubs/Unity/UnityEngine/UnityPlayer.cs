// Stand-in: not part of Unity's API. The stand-in player's handle for the host and the tests (see README):
// scenes are builders registered by name; frames are run on demand, each 1/60 s long.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine
{
    public static class UnityPlayer
    {
        /// <summary>Registers the builder that creates a scene's objects (with new GameObject/AddComponent) and sets their fields.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            PlayerLoop.s_Scenes[name] = builder;
        }

        /// <summary>Creates persistentDataPath, as Unity does before any script runs, and loads the first scene at once.</summary>
        public static void Start(string firstScene)
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            PlayerLoop.LoadNow(firstScene);
        }

        /// <summary>One frame of 1/60 s.</summary>
        public static void RunFrame()
        {
            PlayerLoop.RunFrame();
        }

        /// <summary>Frames for that long.</summary>
        public static void Run(float seconds)
        {
            int frames = Frames(seconds);
            for (int i = 0; i < frames && !HasQuit; i++)
                RunFrame();
        }

        /// <summary>Frames until the condition is true (checked before each frame) or the time is out; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = Frames(maxSeconds);
            for (int i = 0; i < frames && !HasQuit; i++)
            {
                if (condition())
                    return true;
                RunFrame();
            }
            return condition();
        }

        private static int Frames(float seconds)
        {
            return (int)Math.Ceiling(seconds / PlayerLoop.FrameTime - 1e-3);
        }

        public static void Press(string control)
        {
            InputFeed.Press(control);
            Input.Press(control);
        }

        public static void Release(string control)
        {
            InputFeed.Release(control);
            Input.Release(control);
        }

        /// <summary>Press, a frame, Release, a frame.</summary>
        public static void Tap(string control)
        {
            Press(control);
            RunFrame();
            Release(control);
            RunFrame();
        }

        /// <summary>Overrides Application.persistentDataPath when set.</summary>
        public static string PersistentDataPath { get; set; }

        /// <summary>OnApplicationQuit to every live component, then OnDisable/OnDestroy of everything.</summary>
        public static void Quit()
        {
            PlayerLoop.Quit();
        }

        public static bool HasQuit => PlayerLoop.s_HasQuit;

        /// <summary>A fresh world: everything destroyed, prefabs dropped, time 0; registered scenes are kept.</summary>
        public static void Reset()
        {
            PlayerLoop.Reset();
        }

        public static string SceneName => PlayerLoop.s_SceneName;

        /// <summary>A prefab: outside the scene, never awake or updated, not found by Find, kept across scene loads.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            GameObject prefab = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            prefab.m_IsPrefab = true;
            foreach (Type type in components)
                prefab.AddComponent(type);
            return prefab;
        }

        /// <summary>Live scene objects (not prefabs): roots in creation order, each followed by its children depth first.</summary>
        public static IEnumerable<GameObject> SceneObjects => PlayerLoop.SceneObjectsInOrder();

        /// <summary>Exceptions and LogError messages since the last Reset.</summary>
        public static List<string> Errors => PlayerLoop.s_Errors;
    }
}
