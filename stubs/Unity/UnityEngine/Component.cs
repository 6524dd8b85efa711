// Stand-in for Unity's Component and Behaviour (see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        /// <summary>
        /// Unlike Unity, which throws for a destroyed component, this still returns its object's
        /// transform.
        /// </summary>
        public Transform transform => m_GameObject.transform;

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public Component GetComponent(System.Type type) { return m_GameObject.GetComponent(type); }

        public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentInParent<T>(includeInactive); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        // Life-cycle state kept by the player loop (not serialized, so a copy starts fresh).
        internal bool m_Awoken;
        internal bool m_Running;
        internal bool m_Started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                PlayerLoop.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => m_Running;

        // Engine components hook these to react as Unity does when they start or stop running.
        internal virtual void OnEngineEnable() { }

        internal virtual void OnEngineDisable() { }

        internal virtual void EngineTick() { }
    }
}
