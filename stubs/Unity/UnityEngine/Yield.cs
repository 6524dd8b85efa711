// Stand-in for Unity's yield instructions (see README); the stand-in player loop resumes coroutines on them.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Seconds;
        private double m_WaitUntilTime = -1;

        public WaitForSecondsRealtime(float time) { m_Seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0)
                    m_WaitUntilTime = PlayerLoop.s_RealTime + m_Seconds - PlayerLoop.TimeEpsilon;
                bool wait = PlayerLoop.s_RealTime < m_WaitUntilTime;
                if (!wait)
                    Reset();
                return wait;
            }
        }

        public override void Reset() { m_WaitUntilTime = -1; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => !m_Predicate();
    }

    /// <summary>A running coroutine, as returned by MonoBehaviour.StartCoroutine.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly System.Collections.Generic.List<IEnumerator> m_Stack = new System.Collections.Generic.List<IEnumerator>();
        internal object m_Waiting;
        internal double m_WaitUntilTime;
        internal int m_LastFrame = -1;
        internal bool m_Done;

        internal Coroutine() { }
    }

    /// <summary>A scene load started by SceneManager.LoadSceneAsync.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string m_SceneName;
        internal float m_Progress;
        internal bool m_IsDone;

        public bool allowSceneActivation { get; set; } = true;

        public bool isDone => m_IsDone;

        public float progress => m_Progress;
    }
}
