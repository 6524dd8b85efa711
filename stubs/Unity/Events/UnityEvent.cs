// Stand-in for Unity's UnityEngine.Events (see README): UnityAction delegates and UnityEvents.
// A UnityEvent holds persistent listeners (serialized, as a prefab's inspector wiring: a target object
// and a method name, so Instantiate carries them and retargets them to the copy) and runtime listeners
// (AddListener, not serialized). Invoke calls the persistent ones first, then the runtime ones.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>A listener wired like the inspector does: a method of a target object.</summary>
        [Serializable]
        public class PersistentCall
        {
            public Object target;
            public string methodName;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        private List<Delegate> m_RuntimeCalls;

        private List<Delegate> runtimeCalls => m_RuntimeCalls ?? (m_RuntimeCalls = new List<Delegate>());

        /// <summary>Stand-in only: wires a method of target as an inspector (persistent) listener.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            if (m_PersistentCalls == null)
                m_PersistentCalls = new List<PersistentCall>();
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls == null ? 0 : m_PersistentCalls.Count;
        }

        public void RemoveAllListeners()
        {
            runtimeCalls.Clear();
        }

        protected void AddCall(Delegate call)
        {
            runtimeCalls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            runtimeCalls.Remove(call);
        }

        /// <summary>Calls the persistent listeners and returns the runtime ones to call after them.
        /// Listeners added or removed while invoking take effect from the next Invoke.</summary>
        protected Delegate[] InvokePersistent(object[] args)
        {
            Delegate[] runtime = runtimeCalls.ToArray();
            if (m_PersistentCalls != null)
            {
                foreach (PersistentCall call in m_PersistentCalls.ToArray())
                    InvokePersistent(call, args);
            }
            return runtime;
        }

        private static void InvokePersistent(PersistentCall call, object[] args)
        {
            if (!call.target || string.IsNullOrEmpty(call.methodName))
                return;
            MethodInfo method = null;
            foreach (MethodInfo m in call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name != call.methodName)
                    continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && args.Length == 1 && (args[0] == null || ps[0].ParameterType.IsInstanceOfType(args[0])))
                {
                    method = m;
                    break;
                }
                if (ps.Length == 0 && method == null)
                    method = m;
            }
            if (method == null)
                throw new MissingMethodException(call.target.GetType().FullName, call.methodName);
            try
            {
                method.Invoke(call.target, method.GetParameters().Length == 1 ? args : null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in InvokePersistent(new object[0]))
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in InvokePersistent(new object[] { arg0 }))
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
