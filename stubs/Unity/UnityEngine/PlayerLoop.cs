// Stand-in: not part of Unity's API. The stand-in player's world and frame loop (see README):
// objects in creation order, life-cycle callbacks in Unity's order, coroutines, Invoke, Destroy at
// the end of the frame and scene loads. UnityPlayer is its public handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        /// <summary>
        /// Each frame adds exactly this step times the time scale to game time, and the plain step
        /// to real time, where Unity measures how long each frame really took.
        /// </summary>
        internal const float FrameTime = 1f / 60f;
        internal const double TimeEpsilon = 1e-6;

        internal static double s_Time;
        internal static double s_RealTime;
        internal static int s_FrameCount;
        internal static float s_TimeScale = 1f;

        internal static readonly List<string> s_Errors = new List<string>();
        internal static bool s_QuitRequested;
        internal static bool s_HasQuit;
        internal static string s_SceneName;
        internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<AsyncOperation> s_AsyncLoads = new List<AsyncOperation>();
        private static string s_PendingLoad;
        private static bool s_Building;
        private static bool s_Silent;

        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly object s_NextFrame = new object();

        private class Invocation
        {
            public MonoBehaviour target;
            public MethodInfo method;
            public double time;
        }

        // ---- registry ----

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static void Register(Component c)
        {
            if (c is Behaviour b)
                s_Behaviours.Add(b);
        }

        internal static bool IsPrefab(GameObject go)
        {
            return go.transform.root.gameObject.m_IsPrefab;
        }

        // In the scene (not a prefab), not destroyed and active in the hierarchy.
        internal static bool IsLive(GameObject go)
        {
            return go && !IsPrefab(go) && go.activeInHierarchy;
        }

        /// <summary>Scene objects: roots in creation order, each followed by its children depth first.</summary>
        internal static IEnumerable<GameObject> SceneObjectsInOrder()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in s_Objects)
            {
                if (go && go.transform.parent == null && !go.m_IsPrefab)
                    AddHierarchy(go, result);
            }
            return result;
        }

        private static void AddHierarchy(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform.m_Children)
                AddHierarchy(child.gameObject, result);
        }

        // ---- life cycle ----

        /// <summary>
        /// Brings the behaviours of an object and its children to the state their activity asks for:
        /// the engine's components first, then the scripts, object by object.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (s_Building)
                return;
            List<GameObject> all = new List<GameObject>();
            AddHierarchy(go, all);
            Refresh(all);
        }

        private static void Refresh(List<GameObject> objects)
        {
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is Behaviour b && !(b is MonoBehaviour))
                        Refresh(b);
                }
            }
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour b)
                        Refresh(b);
                }
            }
        }

        internal static void Refresh(Component c)
        {
            if (c is Behaviour b)
                Refresh(b);
        }

        /// <summary>Awake once the object is live, then OnEnable or OnDisable as it runs or stops.</summary>
        internal static void Refresh(Behaviour b)
        {
            if (s_Building || !b)
                return;
            GameObject go = b.gameObject;
            bool live = IsLive(go);
            if (live && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
                live = IsLive(go) && b;
            }
            bool run = live && b.enabled;
            if (run && !b.m_Running)
            {
                b.m_Running = true;
                b.OnEngineEnable();
                Call(b, "OnEnable");
            }
            else if (!run && b.m_Running)
            {
                b.m_Running = false;
                Call(b, "OnDisable");
                b.OnEngineDisable();
            }
            if (!live && b is MonoBehaviour mb)
                StopAllCoroutines(mb);
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // Only methods without parameters are found, so a message or animation event whose
                // function takes an argument is never called here, where Unity passes the
                // argument.
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        // Calls a script message (Awake, Update ...) if the script has it; an IEnumerator result runs as a coroutine.
        private static void Call(Behaviour b, string message)
        {
            if (!(b is MonoBehaviour mb))
                return;
            MethodInfo method = FindMethod(b.GetType(), message);
            if (method != null)
                Invoke(mb, method);
        }

        // An animation event: the function is called on every script of the object that has it.
        internal static void SendMessage(GameObject go, string message)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                Call(mb, message);
        }

        private static void Invoke(MonoBehaviour mb, MethodInfo method)
        {
            try
            {
                object result = method.Invoke(mb, null);
                if (result is IEnumerator routine)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            if (!s_Silent)
                Debug.LogException(e);
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!IsLive(owner.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_Stack.Add(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null)
                co.m_Done = true;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == owner && co.m_Routine == routine)
                    co.m_Done = true;
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner, owner))
                    co.m_Done = true;
            }
        }

        // Runs a coroutine until it waits; a nested IEnumerator runs in its place until it ends.
        private static void Step(Coroutine co)
        {
            co.m_LastFrame = s_FrameCount;
            while (!co.m_Done)
            {
                if (co.m_Waiting != null)
                {
                    if (!WaitIsOver(co))
                        return;
                    co.m_Waiting = null;
                }
                IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!more)
                {
                    co.m_Stack.RemoveAt(co.m_Stack.Count - 1);
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.m_Stack.Add(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                    co.m_WaitUntilTime = s_Time + wait.m_Seconds;
                // Any other yielded value, null included, resumes on the next frame's coroutine
                // pass; the end-of-frame and fixed-update timing of Unity's yield instructions is
                // not simulated.
                co.m_Waiting = current is Coroutine || current is AsyncOperation || current is WaitForSeconds ? current : s_NextFrame;
                return;
            }
        }

        private static bool WaitIsOver(Coroutine co)
        {
            if (co.m_Waiting is WaitForSeconds)
                return s_Time >= co.m_WaitUntilTime - TimeEpsilon;
            if (co.m_Waiting is Coroutine other)
                return other.m_Done;
            if (co.m_Waiting is AsyncOperation op)
                return op.isDone;
            return true;
        }

        // A coroutine ended: the coroutines waiting for it go on at once.
        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            foreach (Coroutine parent in s_Coroutines.ToArray())
            {
                if (!parent.m_Done && parent.m_Waiting == co)
                    Step(parent);
            }
        }

        internal static void Invoke(MonoBehaviour target, string methodName, float time)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new Invocation { target = target, method = method, time = s_Time + time });
        }

        private static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.time > s_Time + TimeEpsilon)
                    continue;
                s_Invokes.Remove(inv);
                if (inv.target)
                    Invoke(inv.target, inv.method);
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!co.m_Owner)
                    co.m_Done = true;
                if (!co.m_Done && co.m_LastFrame < s_FrameCount)
                    Step(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        // ---- the frame ----

        internal static void RunFrame()
        {
            if (s_HasQuit)
                return;
            s_FrameCount++;
            s_Time += FrameTime * s_TimeScale;
            s_RealTime += FrameTime;
            InputSystem.LowLevel.InputFeed.BeginFrame();
            Input.BeginFrame();

            bool started = true;
            while (started)
            {
                started = false;
                foreach (Behaviour b in s_Behaviours.ToArray())
                {
                    if (b is MonoBehaviour && b.m_Running && !b.m_Started && b)
                    {
                        b.m_Started = true;
                        started = true;
                        Call(b, "Start");
                    }
                }
            }
            // No FixedUpdate or physics step runs here; Unity calls FixedUpdate at its fixed
            // timestep before Update.
            CallRunning("Update");
            RunInvokes();
            RunCoroutines();
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Running && b)
                    b.EngineTick();
            }
            CallRunning("LateUpdate");
            EndOfFrame();
        }

        private static void CallRunning(string message)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (b is MonoBehaviour && b.m_Running && b.m_Started && b)
                    Call(b, message);
            }
        }

        private static void EndOfFrame()
        {
            DestroyPending();
            foreach (AsyncOperation op in s_AsyncLoads.ToArray())
            {
                // Progress jumps to 0.9 at one frame end and the scene loads at a later frame end
                // once activation is allowed, whereas Unity's progress follows the real loading
                // work.
                if (op.m_Progress < 0.9f)
                {
                    op.m_Progress = 0.9f;
                }
                else if (op.allowSceneActivation)
                {
                    s_AsyncLoads.Remove(op);
                    LoadNow(op.m_SceneName);
                    op.m_Progress = 1f;
                    op.m_IsDone = true;
                }
            }
            if (s_PendingLoad != null)
            {
                string name = s_PendingLoad;
                s_PendingLoad = null;
                LoadNow(name);
            }
            if (s_QuitRequested)
                Quit();
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj))
                s_PendingDestroy.Add(obj);
        }

        private static void DestroyPending()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] pending = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object obj in pending)
                    DestroyNow(obj);
            }
            s_Objects.RemoveAll(go => !go);
            s_Behaviours.RemoveAll(b => !b);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
                DestroyGameObject(go);
            else if (obj is Component c)
                DestroyComponent(c);
            else
                obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            AddHierarchy(root, all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                    Disable(c);
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is Behaviour b && b.m_Awoken)
                        Call(b, "OnDestroy");
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components)
                    c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            Transform parent = root.transform.m_Parent;
            if (parent != null)
                parent.m_Children.Remove(root.transform);
            root.transform.m_Parent = null;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform)
                return;
            Disable(c);
            if (c is Behaviour b && b.m_Awoken)
                Call(b, "OnDestroy");
            c.gameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        private static void Disable(Component c)
        {
            if (!(c is Behaviour b) || !b.m_Running)
                return;
            b.m_Running = false;
            Call(b, "OnDisable");
            b.OnEngineDisable();
        }

        // ---- scenes ----

        internal static void LoadScene(string name)
        {
            s_PendingLoad = name;
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_SceneName = name;
            s_AsyncLoads.Add(op);
            return op;
        }

        /// <summary>Destroys the scene's objects (not those kept by DontDestroyOnLoad), runs the builder, then wakes the new objects.</summary>
        internal static void LoadNow(string name)
        {
            if (!s_Scenes.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            DestroyPending();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go && go.transform.parent == null && !go.m_IsPrefab && !go.m_DontDestroyOnLoad)
                    DestroyGameObject(go);
            }
            DestroyPending();
            s_SceneName = name;
            s_Building = true;
            try
            {
                builder();
            }
            catch (Exception e)
            {
                Report(e);
            }
            finally
            {
                s_Building = false;
            }
            Refresh(s_Objects.FindAll(go => go && !IsPrefab(go)));
        }

        // ---- quit and reset ----

        internal static void Quit()
        {
            if (s_HasQuit)
                return;
            s_QuitRequested = false;
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Awoken && b && IsLive(b.gameObject))
                    Call(b, "OnApplicationQuit");
            }
            DestroyAll(false);
            s_HasQuit = true;
        }

        private static void DestroyAll(bool prefabsToo)
        {
            s_PendingDestroy.Clear();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go && go.transform.parent == null && (prefabsToo || !go.m_IsPrefab))
                    DestroyGameObject(go);
            }
            s_Objects.RemoveAll(go => !go);
            s_Behaviours.RemoveAll(b => !b);
        }

        internal static void Reset()
        {
            s_Silent = true;
            try
            {
                DestroyAll(true);
            }
            finally
            {
                s_Silent = false;
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_AsyncLoads.Clear();
            s_PendingLoad = null;
            s_SceneName = null;
            s_Time = 0;
            s_RealTime = 0;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_QuitRequested = false;
            s_HasQuit = false;
            Input.Clear();
            InputSystem.LowLevel.InputFeed.Clear();
            s_Errors.Clear();
        }
    }
}
